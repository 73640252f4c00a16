using UnityEngine;
using System;

public class Tile : MonoBehaviour
{

	//The surface properties are used for collisions and such
	[Serializable]
	public struct SURFACE_PROPERTIES
	{
		public bool solid,grabTile,cornerAutoCorrect,outsideReposition;
		public int priority;
	}
	public SURFACE_PROPERTIES properties;
	public int xT,yT;
	//Size of a grid cell in world units
	public const float TILE_RESOLUTION = 20f;

	protected float round(float value)
	{
		return Mathf.Round(value);
	}

	public virtual void Start ()
	{
		//Set position
		xT = (int) this.transform.localPosition.x / 20;
		yT = -(int) this.transform.localPosition.y / 20;

		// Rotated tiles pivot into a neighbouring cell, so the index is pulled back one. The
		// angles are rounded first, so near-90 or near-270 values get the correction too.
		if (round(transform.eulerAngles.z) == 90)
			yT--;
		else if (round(transform.eulerAngles.z) == 270)
			xT--;



	}

	//Called when the player steps on the tile
	public virtual void onEnter ()
	{
	}
	//Called when the player grabs on
	public virtual void onGrab (bool triggerRetract)
	{
	}
	//Called when the player releases the tile
	public virtual void onLegsRetract ()
	{
	}
	//Called when the player hits their head on this tile
	public virtual void onBump ()
	{
	}
	//Called when the tile state is changed from paint
	public virtual void onSwitch ()
	{
	}
	//Called when the player steps off this tile
	public virtual void onLegsLeave ()
	{
	}
}
