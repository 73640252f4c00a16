/*
 * Runs a timed challenge room. enterChallenge pauses the game, spawns a starfield and starts
 * challenge music. Update then may show a popup and plays a get-ready countdown on the first pipe,
 * after which startChallenge unpauses the game and starts the clock. FixedUpdate counts down and,
 * at zero, kills the dog and shows a timeout banner; challengeAccomplished instead records
 * completion and shows the hotdog animation. leaveChallengeRoom tears everything down and restores
 * the game music.
 */
using System;
using UnityEngine;

public class ChallengeController : MonoBehaviour {
    
	private float totalTime;
	private float timeLeft;
	private DogController dog;
	public int failedTimer = 0;
	public int accomplishedTimer = 0;
	private StarField starfield;
	private Spaceship spaceship;
	private int spaceshipTimer = 0;
	private int changedSecondTimer = 0;
	private int getReadyTimer = 0;
	private int hotdogTimer = 0;
	public int waitForPopupTimer = 0;
	public DogToyCollectible dogToy;

	public void Start() {
		dog = GameController.instance.dog;
	}

	public void setTotalTime(int timeInSeconds ) {
		// One extra second makes the displayed whole seconds begin at the configured value: 10
		// gives 11.0, which truncates to 10 on the first tick and reaches 0 ten seconds later.
		this.totalTime = (float)timeInSeconds+1;
	}
    
	public void startChallenge() {
		GameController.instance.unpauseGame();
		timeLeft = totalTime;
		GameController.instance.ui.challengeTimer.setVisible(true);
		
		// Integer Range excludes its upper bound, so there is a 1 in 20 chance of a spaceship,
		// which arrives 120 to 479 physics ticks after the clock starts.
		int r = UnityEngine.Random.Range(0,20);
		if (r==0) {
			this.spaceshipTimer = UnityEngine.Random.Range(120, 480);
		}
	}

	public void enterChallenge() {
		GameController.instance.ui.challengeTimer.setVisible(false);
		GameController.instance.pauseGame();
		waitForPopupTimer = 1;

		this.getReadyTimer = 1;
		Level level = GameController.getCurrentLevel();
		PipeEnd outPipe = level.pipes[0];
		outPipe.smallCountdown.GetComponent<SpriteRenderer>().enabled = false;

		Quaternion r = Quaternion.Euler(new Vector3(0, 0, 0));
		outPipe.smallCountdown.transform.rotation = r;


		GameObject starfieldGO = UnityEngine.Object.Instantiate(GameController.instance.starfield_pref);
		starfieldGO.transform.parent = this.gameObject.transform;
		this.starfield = starfieldGO.GetComponent<StarField>();
		this.starfield.challenge = this;

		SoundManager.getInstance().playMusic("music_challenge", 0.9f);
	}

	private void Update() {
		if (GameController.instance.ui.challengePopup.gameObject.activeInHierarchy) {
			return;   // Disable Update logic if popup window is active
		}

		if (waitForPopupTimer > 0) {
			waitForPopupTimer++;

			Level level = GameController.getCurrentLevel();
			int index = level.index;
			// The challenge key is written by challengeAccomplished, so a room that has already
			// been beaten skips the popup on the first frame and goes straight to the countdown.
			if (PlayerPrefs.HasKey(GameController.levelParameters[index].challenge) || AdsManager.instance.AreAdsRemoved()) {
				// Challenge has been accomplished already or ads are removed - do not display popup window
				waitForPopupTimer = 0;
				getReadyTimer = 1;
			}
			else {
				if (waitForPopupTimer == 30) {
					// Enable challenge popup window
					GameController.instance.ui.challengePopup.activate();
					waitForPopupTimer = 0;
					getReadyTimer = 1;
				}
			}
			return;
		}

		if (this.getReadyTimer>0) {
			Level level = GameController.getCurrentLevel();
			PipeEnd outPipe = level.pipes[0];
			// The countdown sprite appears after 25 frames and changes every 5 frames. The last
			// index used is 18 (at timer 119), so smallCountdownSprites needs at least 19 entries.
			if (this.getReadyTimer > 25) {
				outPipe.smallCountdown.GetComponent<SpriteRenderer>().sprite = outPipe.smallCountdownSprites[(this.getReadyTimer-25)/5];
				outPipe.setTimerVisible(true);
			}
			
			this.getReadyTimer++;
			// The countdown ends at timer 120, when (120 - 25) / 5 reaches 19.
			if ((this.getReadyTimer-25)/5==19) {
				this.getReadyTimer = 0;
				this.startChallenge();
				outPipe.setTimerVisible(false);
			}
			
			
		}     if (GameController.inChallenge && this.starfield!=null) {
			starfield.customUpdate(this.getReadyTimer==0);
		}
	}

	void FixedUpdate () {
		// Only the active challenge drives the shared timer UI; any other instance keeps it
		// hidden.
		if (GameController.getCurrentChallenge()!=this) {
			GameController.instance.ui.challengeTimer.setVisible(false);
			return;
		}
		
		if (this.failedTimer>0) {
			GameController.instance.ui.challengeTimer.setVisible(false);
			this.failedTimer++;
			if ( this.failedTimer == 2 ) {
				GameController.instance.ui.timeOut.transform.localPosition = new Vector3(0, 0, 0);
				GameController.instance.ui.timeOut.SetActive(true);
			}
			// The banner shrinks from 1.2 by 0.02 per tick and stays at 1 from tick 10 on.
			float bannerScale = 1.2f-this.failedTimer/50.0f;
			if (bannerScale<1) {
				bannerScale = 1;
			}
			GameController.instance.ui.timeOut.transform.localScale = new Vector3(bannerScale,bannerScale,1);
			return;
		}

		if (this.accomplishedTimer>0) {
			GameController.instance.ui.challengeTimer.setVisible(false);
			this.accomplishedTimer++;
			if ( this.accomplishedTimer == 30 ) {
				hotdogTimer = 1;
				GameController.instance.ui.hotdog.transform.localPosition = new Vector3(0, 0, 0);
				GameController.instance.ui.hotdog.SetActive(true);
			}
			if ( this.hotdogTimer > 0) {
				GameController.instance.ui.hotdog.GetComponent<SpriteRenderer>().sprite = GameController.instance.ui.hotDogSprites[(this.hotdogTimer/2)%16];
				this.hotdogTimer++;
			}
			return;
		}


		// The clock is held during the countdown and while the dog is dying.
		if (this.getReadyTimer>0) {
			return;
		}

		if (GameController.instance.dog.deadTimer>0) {
			return;
		}
		
		
		float deltaTime = Time.deltaTime;
		// Whole seconds are compared before and after the step, so a pulse starts only when the
		// displayed number changes.
		int secondsBefore = (int)this.timeLeft;
		this.timeLeft -= deltaTime;
		int secondsLeft = (int)this.timeLeft;
		if (secondsLeft<secondsBefore) {
			this.changedSecondTimer=1;
		}
		
		if (this.getReadyTimer==0) {
			GameController.instance.ui.challengeTimer.setStringValue(secondsLeft.ToString());
			if (this.changedSecondTimer>0) {
				this.changedSecondTimer++;
				// The pulse scale drops from 1.12 by 0.01 per tick, and the pulse ends at tick 13
				// when it would fall below 1. The tint darkens by 1/30 per tick and is held at
				// 0.65 from tick 11, matching the resting tint.
				float scale = 1.12f-this.changedSecondTimer/100.0f;
				float tint = 1-this.changedSecondTimer/30.0f;
				if (tint<0.65f) {
					tint = 0.65f;
				}
				if (scale<1.0f) {
					scale = 1.0f;
					this.changedSecondTimer= 0;
				}
				GameController.instance.ui.challengeTimer.setTint(new Color(tint,tint,tint));
				GameController.instance.ui.challengeTimer.setScale2(scale);
			}
			else {
				GameController.instance.ui.challengeTimer.setTint(new Color(0.65f,0.65f,0.65f));
			}
		}
		
		// This runs once: after challengeFailed sets failedTimer, FixedUpdate returns early above.
		if (secondsLeft==0) {
			this.challengeFailed();
		}
		
		
		
		if (this.spaceshipTimer>0) {
			this.spaceshipTimer--;
			if (this.spaceshipTimer==0) {
				GameObject newSpaceship = UnityEngine.Object.Instantiate(GameController.instance.getPrefab("spaceship"));
				// The spaceship spawns 100 units left of the room and 80 to 239 units below it,
				// then drifts 2 units right per tick.
				newSpaceship.transform.position = new Vector3(this.gameObject.transform.position.x-100, this.gameObject.transform.position.y-UnityEngine.Random.Range(80, 240), 30);
				this.spaceship = newSpaceship.GetComponent<Spaceship>();
			}
			
		}
		
		if (this.spaceship!=null) {
			this.spaceship.transform.Translate(new Vector3(2,0,0));
		}
		
	}

	public void challengeAccomplished() {
		this.accomplishedTimer = 1;
		GameController.instance.dog.willBarkAfterChallenge = true;
		SoundManager.getInstance().playSound("finish");
		SoundManager.getInstance().fadeOutMusic(0.0f,0.15f);
		PlayerPrefs.SetInt(GameController.levelParameters[GameController.getCurrentLevel().index].challenge, 1);
		PlayerPrefs.Save();

		// Only one toy achievement is reported per call, for the highest threshold reached;
		// exactly 15 toys reports the 15-toy one.
		if (DogToyCollectible.getTotalCollectedToys() == 15) {
			Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_COLLECT_15_TOYS);
		}
		else if (DogToyCollectible.getTotalCollectedToys() >= 10) {
			Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_COLLECT_10_TOYS);
		}
		else if (DogToyCollectible.getTotalCollectedToys() >= 5) {
			Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_COLLECT_5_TOYS);
		}
	}

	private void challengeFailed() {
		Vector2 pos = dog.getHeadPosition();
		dog.die(pos, false);
		this.failedTimer=1;
		SoundManager.getInstance().playSound("timeout");

	}

	public void leaveChallengeRoom() {
		GameController.instance.ui.challengeTimer.setVisible(false);
		GameController.instance.ui.hotdog.SetActive(false);
		GameController.instance.ui.timeOut.SetActive(false);

		this.getReadyTimer = 0;

		if (this.accomplishedTimer > 0) {
			dogToy.switchToyToGhost();
		}
		if (this.spaceship!=null) {
			UnityEngine.Object.Destroy(this.spaceship.gameObject);
			this.spaceship = null;
		}
		
		// This relies on enterChallenge having created a starfield; it is destroyed and cleared
		// here so the next entry builds a fresh one.
		this.starfield.removeAllStars();
		UnityEngine.Object.Destroy(this.starfield.gameObject);
		this.starfield = null;

		this.accomplishedTimer = 0;
		this.failedTimer = 0;

		SoundManager.getInstance().playMusic("music_game", 0.0f);
		SoundManager.getInstance().fadeOutMusic(0.9f, 0.04f);

		Door.closeAllDoors(DoorButton.COLOUR.BLUE);
		Door.closeAllDoors(DoorButton.COLOUR.GREEN);
		Door.closeAllDoors(DoorButton.COLOUR.PINK);
		Door.closeAllDoors(DoorButton.COLOUR.YELLOW);
	}
}
