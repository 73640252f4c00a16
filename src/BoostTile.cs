/*
 * A tile that boosts the dog once when entered, then plays an explosion, stays hidden and
 * reappears, all stepped by tick counters in FixedUpdate. onEnter starts the cycle only when no
 * explosion or wait is running; while idle the sprite follows the level's rotation timers.
 */
using UnityEngine;

public class BoostTile : Tile {

	public Sprite pauseRotationSprite;
	public Sprite[] sprites;
	public Sprite[] explosionSprites;
	public Sprite[] reappearSprites;
	public GameObject explosion;
	private SpriteRenderer sr;
	private int explodeTimer = 0;
	private int waitForReappearanceTimer = 0;
	private int reappearTimer = 0;
	private Level level;
	
	
	// Use this for initialization
	public override void  Start () {
		sr = GetComponent<SpriteRenderer>();
		explosion.GetComponent<SpriteRenderer>().enabled = false;
		level = transform.parent.GetComponent<Level>();
	}
	
	void FixedUpdate () {
		
		// Runs 16 explosion frames, one per tick; the boost fires on the first.
		if(explodeTimer > 0){
			if(explodeTimer == 1)
				boostDog();

			explosion.GetComponent<SpriteRenderer>().sprite = explosionSprites[explodeTimer - 1];
			explodeTimer ++;
			if(explodeTimer - 1== 16){
				explodeTimer = 0;
				explosion.GetComponent<SpriteRenderer>().enabled = false;
				waitForReappearanceTimer = 1;
			}
		}else if(waitForReappearanceTimer > 0){
			waitForReappearanceTimer ++;
			// At least 119 ticks pass, and the tile stays hidden while any body part is near it.
			if(waitForReappearanceTimer >= 120 && !dogonTop()){
				waitForReappearanceTimer = 0;
				reappearTimer = 1;
				sr.enabled = true;
				sr.sprite = reappearSprites[0];
			}
		} else if(reappearTimer > 0){
			sr.sprite = reappearSprites[reappearTimer / 3];
			reappearTimer ++;
			// Frames change every 3 ticks; after frame 19, an ongoing rotation holds the last
			// frame and retries next tick.
			if(reappearTimer / 3 >= 20){
				if(level.rotateTimer > 0){	
					reappearTimer--;
				}else{
					reappearTimer = 0;
				}
				properties.priority = 0;
			}
		}
		else{
			if(level.pauseRotationTimer > 0) {
				sr.sprite = pauseRotationSprite;
			}
			if(level.rotateTimer > 0){
				sr.sprite = sprites[level.rotateTimer/2];
				
			}
		}
	}

	bool dogonTop(){
		DogController dog = GameController.instance.dog;
		Vector2 hitPoint = Vector2.zero;

		for(int i = 0; i < dog.bodyParts.Count; i++){
			
			// With collisionWithCircle's 6-unit margin this hits a segment within 14 units of the
			// point offset (10, -10) from the tile.
			if(dog.bodyParts[i].collisionWithCircle( new Vector2(transform.position.x +10, transform.position.y - 10), 8, ref hitPoint)){ 
				return true;
			}

		}

		return false;
	}
	void boostDog(){
		DogController dog = GameController.instance.dog;
		dog.boostOnTile();
		SoundManager.getInstance().playSound("boost",0.6f, false);
		SoundManager.getInstance().playSound("blowup",0.6f,false);
	}

	public override void onEnter(){
		if(explodeTimer == 0 && waitForReappearanceTimer == 0){
				explodeTimer = 1;
				explosion.GetComponent<SpriteRenderer>().enabled = true;
				sr.enabled = false;

				explosion.GetComponent<SpriteRenderer>().sprite = explosionSprites[0];
				properties.priority = -1;
		}
	}
}
