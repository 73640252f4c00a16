/*
 * Handles a coloured key that animates and is picked up when the dog comes close. Once all keys of
 * that colour in the level are collected, it opens every door of that colour. Start marks the
 * matching doors as key doors.
 */
using UnityEngine;

public class Key : MonoBehaviour {
	private Level level;
	SpriteRenderer spriteRenderer;
	public Sprite[] sprites;
	public Sprite[] collectSprites;
	public GameObject keyCollect;
	public DoorButton.COLOUR colour;
	int collectTimer = 0;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		spriteRenderer = GetComponent<Renderer>() as SpriteRenderer;
		transform.Translate(new Vector2(10, -10));
		keyCollect.SetActive (false);

		for (int i =0; i < level.doors.Count; i ++) {
			if(level.doors[i].colour == colour){
				level.doors[i].isKeyDoor = true;
			}
		}
	}
	
	void FixedUpdate () {
		if (GameController.instance.dog == null)
			return;
		// A nonzero collectTimer means collected. Step 1 hides the key, steps 1 to 11 show
		// collectSprites[0] to [10], step 12 hides the effect, and the counter keeps rising after
		// that.
		if (collectTimer > 0) {
			if(collectTimer == 1){
				SpriteRenderer sr = GetComponent<Renderer>() as SpriteRenderer;
				sr.enabled = false;
			}
			if(collectTimer <= 11){
				keyCollect.SetActive(true);
				SpriteRenderer collectRenderer = keyCollect.GetComponent<Renderer>() as SpriteRenderer;
				collectRenderer.sprite = collectSprites[collectTimer-1];
			}
			if(collectTimer == 12){
				keyCollect.SetActive(false);
			}
			collectTimer ++;
		}
		// Frames 0 to 5 play, then frame 6 holds for the rest of each 80-step cycle.
		int spriteIndex = GameController.instance.timer % 80;
		if (spriteIndex >= 6)
			spriteIndex = 6;
		spriteRenderer.sprite = sprites [spriteIndex];

		Vector2 toDog;
		toDog = new Vector2();
		toDog.x = GameController.instance.dog.transform.position.x - transform.position.x;
		toDog.y = GameController.instance.dog.transform.position.y - transform.position.y;		
		float sqrMagnitude = toDog.SqrMagnitude ();
		
		// 289 is 17 squared, so pickup happens within 17 units of the dog.
		if (sqrMagnitude < 289) {			
			collect();
		}

	}

	void collect(){
		if (collectTimer == 0) {
			collectTimer = 1;
			// This key's timer is already 1, so it counts as collected in the check.
			if(allColourCollected(colour)){	
				Door.openAllDoors(colour, false);
			}
			SoundManager.getInstance().playSound("key", 0.9f, false);
		}
	}
	
	bool allColourCollected(DoorButton.COLOUR c){
		for (int i  =0; i < level.keys.Count; i ++) {
			if(level.keys[i].colour == c && level.keys[i].collectTimer==0){
				return false;
			}
		}
		return true;
	}

	public void resetForChallenge(){
		GetComponent<SpriteRenderer>().enabled = true;
		keyCollect.SetActive(false);
		collectTimer = 0;
	}
}
