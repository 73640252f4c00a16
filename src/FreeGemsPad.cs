/*
 * Makes a pad tile that animates a sign and, when the dog lands on it through onSwitch, opens the
 * share popup. Once deactivated, it shows the greyed-out sprite and ignores landings. Start
 * registers the pad with its level. It also turns off the box colliders of its own tile and of the
 * tile to its left.
 */
using UnityEngine;
public class FreeGemsPad : Tile
{
	public GameObject sign;
	public Sprite[] signSprites;
	public Sprite greyedOutSprite;
	private SpriteRenderer signSr;
	private Level level;
	private int timer;
	private int pauseTimer;
	private bool deactivated;
	public override void Start() 
	{ 
		base.Start();
		signSr = sign.GetComponent<SpriteRenderer>();
		level = transform.parent.gameObject.GetComponent<Level>();
		level.freeGemsPad = this;
		level.getTile(xT - 1, yT).go.GetComponent<BoxCollider2D>().enabled = false;
		level.getTile(xT, yT).go.GetComponent<BoxCollider2D>().enabled = false;
	}
	private void FixedUpdate()
	{
		if(deactivated)
		{
			signSr.sprite = greyedOutSprite;
			return;
		}
		// Sign animation of 20 frames, each shown two ticks; on frames 0 and 10 it holds for 8
		// ticks before continuing, counted on the frame's first tick only.
		int frame = timer / 2 % 20;
		if((frame == 0 ||
		   frame == 10) && timer % 2 == 0)
		{
			pauseTimer++;
			// With timer even on frame 0 or 10, pauseTimer climbs from 1 to 7 while timer stays
			// put. On the eighth tick it wraps to 0, and timer moves on.
			if(pauseTimer == 8)
			{
				pauseTimer = 0;
			}
		}
		if(pauseTimer == 0)
		{
			timer++;
		}
		// signSprites must hold 20 sprites, one for each frame 0..19.
		signSr.sprite = signSprites[frame];
	}
	private void dogLanded()
	{Debug.Log("landed");
		if(deactivated)
			return;
		GameController.instance.ui.sharePopup.activate();
	}
	public override void onSwitch()
	{
		dogLanded();
	}
	public void deactivate()
	{
		deactivated = true;
	}
}
