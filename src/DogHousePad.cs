/*
 * Animates a level's checkpoint dog house and dog basket, and records checkpoint progress in
 * GameController and PlayerPrefs. Landing or a switch leads to dogLanded, which picks activate,
 * unlock or the checkpoint UI from the level's checkpoint value. activate resets the pad of the
 * previously recorded checkpoint level through setActivated, then records this level. FixedUpdate
 * plays both animations from counters that start at 1 and stop by returning to 0.
 */
using UnityEngine;

public class DogHousePad : Tile {
	public Sprite[] doghouseSrites;
	public Sprite[] dogBasketSprites;
	private int activateTimer = 0;
	private bool activated = false;
	public TextComponent number;
	private Level level;
	public int dogBasketTimer = 0;
	private DogController dog;

	public override void Start () {
		base.Start ();
		level = transform.parent.gameObject.GetComponent<Level>();
		// Turns off the colliders of this pad's tile and the tile to its left.
		level.getTile(xT - 1, yT).go.GetComponent<BoxCollider2D>().enabled = false;
		level.getTile(xT, yT).go.GetComponent<BoxCollider2D>().enabled = false;
		dog = GameController.instance.dog;
		if (level.dogBasket) {
			// The basket moves 1.7 tiles right and 1.5 tiles down; autoStartTimer set here is
			// cleared when the basket animation ends in FixedUpdate.
			level.dogBasket.transform.Translate(new Vector2(Tile.TILE_RESOLUTION * 1.7f, -Tile.TILE_RESOLUTION * 1.5f));
			// if the level is not loaded, we just display it normaly
			if (level == GameController.getCurrentLevel()) {
				dogBasketTimer = 1;
				dog.autoStartTimer = 1;
			}
			else {
				SpriteRenderer sr = level.dogBasket.GetComponent<Renderer>() as SpriteRenderer;
				// The basket is shown on its final frame, with no animation.
				sr.sprite = dogBasketSprites[dogBasketSprites.Length-1];
			}
		}
	}

	public void setDisplayNumber (int levelNumber) {
		int displayNumber = LevelSelect.getCheckpointDisplayNumber(levelNumber);
		number.setStringValue (displayNumber.ToString());
	}
	
	void FixedUpdate () {
		// The frame is activateTimer/2, so counters 1 to 75 show frames 0 to 37; at 76 the counter
		// returns to 0 but activated stays true, so activate will not replay it.
		if (activateTimer > 0) {
			activated = true;
			if (level.dogHouse) {
				SpriteRenderer sr = level.dogHouse.GetComponent<Renderer>() as SpriteRenderer;
				sr.sprite = doghouseSrites[activateTimer/2];
			}
			activateTimer ++;
			if (activateTimer == 76) {
				activateTimer = 0;
			}
		}
		if (dogBasketTimer > 0) {
			SpriteRenderer sr = level.dogBasket.GetComponent<Renderer>() as SpriteRenderer;
			// Counters 1 to 62 show frames 0 to 31; at 63 the dog is reset to opaque white and
			// autoStartTimer is cleared.
			sr.sprite = dogBasketSprites[dogBasketTimer/2];
			dogBasketTimer ++;
			if (dogBasketTimer == 63) {
				dog.setColor(new Color(1,1,1,1));
				dogBasketTimer = 0;
				dog.autoStartTimer = 0;
			}
		}
	}

	public void dogLanded () {
		// Value 2 is the unlocked state that unlock writes; value 1 opens the checkpoint UI
		// instead; onDogHousePad is set in every case.
		if (GameController.instance.checkpoints[GameController.currentLevelIndex] == 2 || (AdsManager.instance!=null && AdsManager.instance.AreAdsRemoved())) {
			activate();
			// if ads are removed, unlock level (to fix checkpoint display)
			if (AdsManager.instance!=null && AdsManager.instance.AreAdsRemoved()) {
				unlock();
			}
		}
		else if (GameController.instance.checkpoints[GameController.currentLevelIndex] == 1) {
			GameController.instance.ui.checkpoint.open();
		}
		GameController.instance.dog.onDogHousePad = true;
	}

	public void activate () {
		// The previous pad is looked up before lastCheckPointLevel is overwritten, so it is the
		// old checkpoint that is reset; extraButtons.enter runs even when the pad is already
		// active.
		if ((activateTimer == 0) && activated == false) {
			activateTimer = 1;
			if (GameController.getLevel(GameController.instance.lastCheckPointLevel).dogHousePad != null) {
				GameController.getLevel(GameController.instance.lastCheckPointLevel).dogHousePad.setActivated(false);
			}
			// start sound
			SoundManager.getInstance().playSound("checkpoint_activate", 0.7f, false);

			GameController.instance.lastCheckPointLevel = GameController.currentLevelIndex;
			PlayerPrefs.SetInt("last cp", GameController.currentLevelIndex);
			PlayerPrefs.Save();
		}
		GameController.instance.ui.extraButtons.enter();
	}

	public void unlock () {
		// Already unlocked returns at once; otherwise the value 2 is kept under "cp" plus the
		// index, and the achievement fires only when exactly 50 entries hold 2.
		if (GameController.instance.checkpoints[GameController.currentLevelIndex] == 2) {
			return;
		}
		GameController.instance.checkpoints[GameController.currentLevelIndex] = 2;
		PlayerPrefs.SetInt ("cp" + GameController.currentLevelIndex, 2);
		PlayerPrefs.Save();
		activate();
		
		int totalUnlocked = 0;
		for (int i=0;i<GameController.instance.checkpoints.Length;i++) {
			if (GameController.instance.checkpoints[i]==2) {
				totalUnlocked ++;
			}
		}

		if (totalUnlocked==50) {
			Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_UNLOCK_ALL_DOGHOUSES);
		}
	}
	
	// this method is called in Level start method to allow checkpoint continuity between levels
	public void setActivated (bool isActivated) {
		activated = isActivated;
		// The level is looked up again instead of read from the field, which Start may not have
		// set yet.
		Level level = transform.parent.gameObject.GetComponent<Level>();
		SpriteRenderer sr=null;
		if (level.dogHouse) {
			sr = level.dogHouse.GetComponent<Renderer>() as SpriteRenderer;
			if (isActivated) {
				if (level.dogHouse!=null) {
					sr.sprite = doghouseSrites[doghouseSrites.Length-1];
				}
				else {
					sr.sprite = dogBasketSprites[dogBasketSprites.Length-1];
				}
			}
			else {
				sr.sprite = doghouseSrites[0];
			}
		}
	}

	public override void onSwitch () {
		// Acts on the current level's pad, not necessarily on this tile.
		Level currentLevel = GameController.getCurrentLevel();
		if (currentLevel.dogHousePad) {
			currentLevel.dogHousePad.dogLanded();
			GameController.instance.dog.barkingTimer = 1;
		}
	}
}
