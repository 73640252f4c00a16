/*
 * Runs a candle flame through a repeating cycle each physics tick while the game isn't frozen:
 * dark pause, ignite frames, looping idle flame, extinguish frames, then the pause again. Only one
 * phase timer is nonzero at a time, and while the flame burns it kills the dog if any body part
 * overlaps an 18-wide, 60-tall rectangle that starts 60 units above the candle.
 */
using UnityEngine;

public class Candle : MonoBehaviour {
	
	public Sprite[] igniteSprites;
	public Sprite[] idleSprites;
	public Sprite[] extinguishSprites;

	private int igniteTimer = 0;
	private int idleTimer = 0;
	private int extinguishTimer = 0;
	private int pauseTimer = 1;
	
	private Transform parentCandleTop;
	
	void Start () {
		this.GetComponent<SpriteRenderer>().sprite = extinguishSprites[extinguishSprites.Length-1];
		parentCandleTop = this.transform.parent;
	}

	public void setTiming(float t) {
		// Sets the pause counter to t times 100 so candles can start at different phases; for
		// example t = 0.5 gives 50, so the candle ignites after 40 more ticks. A value below 0.01
		// leaves every timer at zero, so the candle never lights.
		this.pauseTimer = (int)(t*100.0f);
	}


	void FixedUpdate () {
		if (GameController.instance.frozen) {
			return;
		}
		if (this.pauseTimer > 0) {
			this.pauseTimer++;
			if (this.pauseTimer>=90) {
				this.pauseTimer=0;
				this.igniteTimer=1;
				Level parentLevel = parentCandleTop.parent.GetComponent<Level>();
				if (parentLevel == GameController.getCurrentLevel())
					SoundManager.getInstance().playSound("flame", 0.85f);
			}
		}
		else if (this.igniteTimer>0) {
			this.GetComponent<SpriteRenderer>().sprite = igniteSprites[this.igniteTimer/2];
			this.igniteTimer++;
			// Each ignite sprite lasts two ticks, and the phase ends once the index would run past
			// the array.
			if (this.igniteTimer/2==igniteSprites.Length) {
				this.igniteTimer=0;
				this.idleTimer=1;
			}
		}
		else if (this.idleTimer>0) {
			this.GetComponent<SpriteRenderer>().sprite = idleSprites[(this.idleTimer/2)%idleSprites.Length];
			this.idleTimer++;
			if (this.idleTimer==120) {
				this.idleTimer=0;
				this.extinguishTimer=1;
			}
		}
		else if (this.extinguishTimer>0) {
			this.GetComponent<SpriteRenderer>().sprite = extinguishSprites[this.extinguishTimer/1];
			this.extinguishTimer++;
			if (this.extinguishTimer/1==this.extinguishSprites.Length) {
				this.extinguishTimer=0;
				this.pauseTimer=1;
				this.GetComponent<SpriteRenderer>().sprite = extinguishSprites[this.extinguishSprites.Length-1];
			}
		}
		
		
		
		// The flame is harmful once the ignite timer passes 10, through the whole idle loop, and
		// for the first five extinguish ticks.
		if (idleTimer>0 || igniteTimer>10 || (extinguishTimer>0 && extinguishTimer<=5)) {
			collisionWithDog();
		}
	}
	
	private void collisionWithDog() {
		Vector2 hitDeathPosition = Vector2.zero;
		DogController dog = GameController.instance.dog;
		if (dog==null) {
			return;
		}
		for (int i=0; i<dog.bodyParts.Count; i++) {
			
			Rect r = new Rect(transform.position.x-9,transform.position.y+60,18,60);
			if (dog.bodyParts[i].collisionWithRectangle(r, ref hitDeathPosition)) {
				dog.die(hitDeathPosition,false);
			}
		}
	}
}
