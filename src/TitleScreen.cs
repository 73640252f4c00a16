/*
 * Sets up the title screen once, then each fixed step recomputes the layout from the screen ratio
 * and runs a step-counted intro: two sound cues, a looping animation and a blinking start graphic.
 * The play button becomes clickable when the blinking starts. Each frame Update polls the cog,
 * play and sign-in buttons and the Escape key. Play is ignored while settings are open.
 * titleUIScale is static so UIController can read it when no GameController exists.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour {

	public SimpleButton cog;
	public Settings settings;
	public GAF.Core.GAFMovieClip anim;

	public GameObject darkenBackground;
	private int startTimer;
	private int timer;
	public TransitionController transition;
	public SimpleButton playButton;
	public SoundManager soundManager;
	public static float titleUIScale = 1f;
	public UIController ui;
	public GameObject startGraph;
	public SimpleButton googlePlusButton;

	private void Start(){
		Application.targetFrameRate = 60;
		// Reset to 1 first, because the static value outlives a scene reload. With ratioCoef 1.25
		// the scale becomes 1/1.25 = 0.8; at ratios of 1 or less it stays 1.
		titleUIScale = 1f;
		if (GlobalSettings.ratioCoef > 1f){
			titleUIScale /= GlobalSettings.ratioCoef;
		}
		Camera.main.orthographicSize = 106f;

		updateCogAndDarkBackground();

		SpriteRenderer sr = darkenBackground.GetComponent<Renderer>() as SpriteRenderer;
		sr.color = new Color(0f, 0f, 0f, 0.75f);

		darkenBackground.SetActive(false);

		settings.gameObject.SetActive(false); // deactivate settings after the graphics have been updated accordingly corresponding to screen size change
		
		SoundManager.getInstance().playMusic("music_intro", 0.9f, 0f);

		ui.customUpdate();
		GameServices.LoadAd("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
		GameServices.TrackScreenView("Title");

		playButton.setClickable(false); // wait until logo animations are done before being clickable
	}

	private void updateCogAndDarkBackground(){
		// 106 matches the orthographic size set in Start, so 106 × screenRatio is the half-width
		// of the view. The cog sits 16 in from the right edge and the sign-in button 20 in from
		// the left.
		cog.transform.localPosition = new Vector3(106.0f * GlobalSettings.screenRatio - 16f, 90f, cog.transform.localPosition.z);
		googlePlusButton.transform.localPosition = new Vector3(-106.0f * GlobalSettings.screenRatio + 20f, 91f, cog.transform.localPosition.z);

		Vector3 scale = darkenBackground.transform.localScale;
		scale.y = 424f/100f;
		scale.x = 106.0f * GlobalSettings.screenRatio * 2f / 50f;
		darkenBackground.transform.localScale = scale;

		BoxCollider2D playCollider = playButton.GetComponent<BoxCollider2D>();
		// pushDist is half the gap between a 400-wide layout and the view width. With screenRatio
		// 1.5 it is (400 - 318) / 2 = 41, which puts the collider offset x at -71.
		float pushDist = (400f - 106.0f * GlobalSettings.screenRatio * 2f) / 2f;
		playCollider.offset = new Vector3(-pushDist - 30, -14, 0);
	}

	private void FixedUpdate(){
		GlobalSettings.computeCameraSettings();
		updateCogAndDarkBackground();
		transition.updateScale();

		// After 140 steps startGraph blinks, shown for 20 steps and hidden for 20. startTimer is 1
		// only on step 141, which is when play becomes clickable.
		timer += 1;
		if (timer > 140){
			startGraph.SetActive(startTimer % 40 >= 20);
			startTimer += 1;
		}

		// Whenever the clip stops it restarts from frame 120, so after the first pass it keeps
		// looping from there.
		if (!anim.isPlaying()){
			anim.gotoAndPlay((uint)120);
		}
		if (timer == 53){
			SoundManager.getInstance().playSound("knife_out", 0.7f, false);
		}
		if (timer == 80){
			SoundManager.getInstance().playSound("blowup", 0.6f, false);
		}
		if (startTimer == 1){
			playButton.setClickable(true);
		}
	}

	private void Update () {
		// *** OPEN SETTINGS MENU ***
		if (cog.isPressed()){
			if (!settings.isOpen()){
				settings.open();
			}else{
				settings.close();
			}
		}else if (playButton.isPressed()){
			if (!settings.isOpen()){
				TransitionController.fromTitleScreen = true;
				transition.fadeIn("Game", true, true, 0.08f);
			}
		}

		// ** MANAGE GOOGLE PLUS ***
		if (googlePlusButton.isPressed()){
			if (GameServices.IsPlayerSignedIn()){
				GameServices.ForceSignOut();
			}else{
				GoogleSignoutListener.signIn();
			}
		}

		// *** QUIT GAME ***
		if (Input.GetKeyDown(KeyCode.Escape)){
			// Exit confirmation is shown only when neither the settings panel nor its clear-data
			// element is showing.
			if (!settings.isOpen()){
				if (!settings.clearData.gameObject.activeInHierarchy){
					GameServices.ShowExitConfirm();
				}
			}
		}
	}

	public void Quit(string msg){
		Application.Quit();
	}
}
