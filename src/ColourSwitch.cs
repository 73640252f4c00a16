/*
 * A switch tile that flips every red/blue element in the current level: all colour switches
 * animate to the other colour, and colour tiles and slicers switch too.
 */
using UnityEngine;

public class ColourSwitch : Tile
{
	public Sprite[] redSprites, blueSprites;
	public Sprite[] sprites;
	SpriteRenderer sr;
	public bool isRed = true;
	
	int switchTimer = 0;
	// Use this for initialization
	void Start () 
	{
		sr = GetComponent<Renderer>() as SpriteRenderer;
		
		if(isRed){
			sr.sprite = redSprites[3];
		}else{
			sr.sprite = blueSprites[3];
		}
	}
	
	public void init(Level l, int x, int y){
		
		l.setTile(x,y,false,false,true,null,"default");
	}
	
	void FixedUpdate()
	{
		
		if(switchTimer > 0){
			if(isRed){
				// Ticks 1 to 6 show the other colour's frames 0 to 3, ending on frame 3 as Start
				// does; at tick 7 isRed flips, and calls during the animation are ignored.
				sr.sprite = blueSprites[switchTimer/2];
			}else{
				sr.sprite = redSprites[switchTimer/2];
			}
			
			switchTimer ++;
			if(switchTimer == 7){
				
				switchTimer = 0;
				isRed = !isRed;
			}
		}
	}
	
	public void switchColour(){
		if(switchTimer == 0){
		switchTimer = 1;
			SoundManager.getInstance().playSound("switch", 1.0f, false);
		}
	}
	
	public static void switchAll(){
		
		for(int i = 0; i < GameController.getCurrentLevel().colourSwitches.Count; i++){
			GameController.getCurrentLevel().colourSwitches[i].switchColour();
		}
		
		ColourTile.switchAll();
		
		SlicerController.switchAll();
	}
	
	public override void onSwitch(){
		switchAll();
	}
}
