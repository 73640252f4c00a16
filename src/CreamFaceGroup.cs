/*
 * A cream tile group registered with its level, given a per-instance id from a shared counter,
 * whose upset timer counts down from 40.
 */
using UnityEngine;

public class CreamFaceGroup : CreamTileGroup
{
	static int startFaceOneTimeId = 0;
	
	public int upsetTimer = 0;
	
	int faceOneTimeId = 0;
	
	// Use this for initialization
	void Start () 
	{
		startFaceOneTimeId ++;
		
		faceOneTimeId = startFaceOneTimeId;
		
		level.creamFaces.Add(this);
	}
	
	void FixedUpdate () 
	{
		if(upsetTimer > 0){
			upsetTimer --;
		}
	}
	
	public void getUpset(){
		upsetTimer = 40;
	}
}
