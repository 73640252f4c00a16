/*
 * A red or blue block that is solid only while its colour differs from the level's colour switch;
 * switching runs a nine-tick fade, then updates its collider and level tile flag.
 */
using UnityEngine;

public class ColourTile : MonoBehaviour 
{
	Level level;
	public Sprite[] sprites;
	
	public bool isRed = true;
	
	public bool isOn = true;
	
	int switchTimer = 0;
	
	int xT;
	int yT;
	
	// Use this for initialization
	void Start () 
	{
		 
	}
	
	
	
	public void init(Level l, int x, int y){
		level = l;
		xT = x;
		yT = y;
	}
	
	public void startLate(){
		// Compares with the first colour switch only, so the level needs at least one; matching
		// colours mean off.
		if(level.colourSwitches[0].isRed == isRed){
			//Is off
			isOn = false;
		}else{
			//Is on
			isOn = true;
		}
		
		if(isOn){
			level.setTile(xT, yT, false, false, true, this.gameObject, "default");
		}else{
			level.setTile(xT, yT, false, false, false, this.gameObject, "default");
		}
		
		SpriteRenderer sr = GetComponent<Renderer>() as SpriteRenderer;
		
		if(isOn){
			sr.sprite = sprites[4];
		}else{
			sr.sprite = sprites[0];
		}
		
		BoxCollider2D bc = this.gameObject.GetComponent<BoxCollider2D>();
		
		bc.enabled = isOn;
		
	}
	
	void FixedUpdate()
	{
		if(switchTimer > 0){
			
			SpriteRenderer sr = GetComponent<Renderer>() as SpriteRenderer;
			
			if(isOn){
				// Turning off shows sprites 4 down to 0, turning on 0 up to 4; at tick 10 the
				// state, collider and level tile are updated, and calls meanwhile are ignored.
				sr.sprite = sprites[4 - (switchTimer/2)];
			}else{
				sr.sprite = sprites[(switchTimer/2)];
			}
			
			switchTimer ++;
			if(switchTimer == 10){
				
				switchTimer = 0;
				isOn = !isOn;
				
				BoxCollider2D bc = this.gameObject.GetComponent<BoxCollider2D>();
				bc.enabled = isOn;
				
				if(isOn){
					level.setTile(xT, yT, false, false, true, this.gameObject, "default");
				}else{
					level.setTile(xT, yT, false, false, false, this.gameObject, "default");
				}
			}
		}
	}
	
	void switchTile(){
		
		if(switchTimer == 0){
			switchTimer = 1;
		}
	}
	
	public static void switchAll(){
		for(int i = 0; i < GameController.getCurrentLevel().colourTiles.Count; i++){
			GameController.getCurrentLevel().colourTiles[i].switchTile();
		}
	}
	
}
