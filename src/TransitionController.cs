/*
 * Runs a full-screen transition between scenes. fadeIn raises the overlay's opacity while a UIDog
 * slides in and a logo eases to the centre; once all are in place it loads the next scene. That
 * load is synchronous when there is no loading animation, and async with the animation otherwise.
 * Each new instance starts in the closing phase at opacity 1 and fades out, revealing the scene.
 * remove() later slides the logo away and disables the object. The static useFading and useDog
 * flags carry the caller's choices into the next scene's instance, which reads them in Start.
 */
using UnityEngine;
using System.Collections;

public class TransitionController : MonoBehaviour {
	public const string GAME = "Game";
	public const string TITLE = "TitleScreen";
	public const string ENDING = "Ending";

	private SpriteRenderer spriteRenderer;
	public float transitionSpeed = 0.08f;
	private Color backgroundColour = new Color (1f, 0.5803922f, 1f, 1f);

	private string nextScene;
	private float opacity = 1f;
	private int transitionPhase = 2; // 1 = opening phase, 2 = closing phase
	private AsyncOperation asyncOp = null;

	private bool hasCalledCoroutine = false;
	public GameObject loadingAnim;
	public Sprite[] loadingSprites;

	private int timer;

	public GameObject logo;
	public UIDog uiDog;
	private int logoEnterTimer;
	private int logoRemoveTimer;

	public static bool useFading;
	public static bool useDog;

	/// <summary>
	/// TitleScreen sets this before fading and Start clears it, so it stays true only until the
	/// next scene's controller starts.
	/// </summary>
	public static bool fromTitleScreen = true;

	private void Start(){
		spriteRenderer = GetComponent<Renderer>() as SpriteRenderer;
		updateScale();
		if (!useDog){
			logo.SetActive(false);
			uiDog.setVisible(false);
		}

		if (!useFading){
			GetComponent<SpriteRenderer>().enabled = false;
		}

		uiDog.close();
		logo.transform.localPosition = new Vector3(0, logo.transform.localPosition.y, logo.transform.localPosition.z);
		
		fromTitleScreen = false;
	}

	public void updateScale(){
		Vector3 scale = transform.localScale;
		// The overlay scales with the screen's pixel size; for example, 1920×1080 gives 38.4 ×
		// 21.6.
		scale.x = GlobalSettings.screenWidthInPixels / 50f;
		scale.y = GlobalSettings.screenHeightInPixels / 50f;
		transform.localScale = scale;
	}

	public void fadeIn(string scene = GAME, bool fading = true, bool dog = true, float speed = 0.08f){
		transitionSpeed = speed;
		useFading = fading;
		useDog = dog;

		nextScene = scene;
		gameObject.SetActive(true);
		if (useDog){
			logo.SetActive(true);
			uiDog.setVisible(true);
		}else{
			logo.SetActive(false);
			uiDog.setVisible(false);
		}

		if (useFading){
			GetComponent<SpriteRenderer>().enabled = true;
		}else{
			GetComponent<SpriteRenderer>().enabled = false;
		}
		transitionPhase = 1;

		// If the dog is already open, logoEnterTimer starts at 20, which skips the 16-step wait
		// before the logo moves. Otherwise it starts at 1, so the logo waits while the dog slides
		// in.
		if (!uiDog.isOpen){
			uiDog.open();
			logoEnterTimer = 1;
		}else{
			logoEnterTimer = 20;
		}

		logo.transform.localPosition = new Vector3(-500, logo.transform.localPosition.y, logo.transform.localPosition.z);
		logoRemoveTimer = 0;
	}

	private void Update () {
		// *** UPDATE CURRENT ANIMATION ***
		if (loadingAnim){
			timer ++;

			SpriteRenderer sr = loadingAnim.GetComponent<Renderer>() as SpriteRenderer;
			// Alternates between the first two loading sprites every 8 frames: timer 0–7 uses
			// index 0 and 8–15 uses index 1.
			sr.sprite = loadingSprites[(timer / 8) % 2];
		}

		// *** MANAGE TRANSITION PHASES ***
		if (transitionPhase == 1){
			opacity += transitionSpeed;
			// Opacity keeps rising past 1 until the dog is open and the logo has reached x >= 0.
			// Only then is it clamped and the scene loaded.
			if (opacity >= 1f && uiDog.isOpen){
				if (logo.transform.localPosition.x >= 0){
					opacity = 1f;

					// *** LOAD LEVEL ONCE THERE IS FULL OPACITY ***

					// *** CASE WHERE WE DO NOT USE LOADING ANIMATION (SAME SCENE RELOADED, FROM GAME TO GAME) ***
					if (loadingAnim == null){
						// Without a loading animation, unused assets are freed and the scene loads
						// synchronously. Restarting the game scene from within itself also
						// notifies the ads manager.
						Resources.UnloadUnusedAssets();
						System.GC.Collect();
						// *** CALL AD IF WE RESTART ***
						if (GameController.instance != null){
							if (Application.loadedLevelName == GAME && nextScene == GAME && AdsManager.instance != null){
								AdsManager.instance.RestartPressed();
							}
						}
						Application.LoadLevel(nextScene);
					}else{
						// *** HANDLES LOADING IN CASE OF DIFFERENT SCENES ***
						if (!hasCalledCoroutine){
							loadingAnim.SetActive(true);
							StartCoroutine("LoadLevel");
							hasCalledCoroutine = true;
						}
					}
				}
			}
		}else if (transitionPhase == 2){
			// Records whether opacity was already 0, so the tutorial entry below runs only on the
			// first frame the fade reaches zero.
			bool hasAlreadyHadZeroOpacity = (opacity == 0f);
			opacity -= transitionSpeed;
			if (opacity <= 0f){
				opacity = 0f; // we may already get a negative number, so let's bound it

				// *** DEACTIVATE THE BACKGROUND WHEN FINISHED ***
				if (!useDog){
					gameObject.SetActive(false);
				}

				// *** ENTER TUTORIAL ***
				if (!hasAlreadyHadZeroOpacity){
					if (GameController.instance != null){
						if (GameController.instance.hasSeenTutorial == 1){
							GameController.instance.ui.extraButtons.enter();
						}
					}
				}
			}
		}

		// *** UPDATE THE BACKGROUND COLOUR ***
		spriteRenderer.color = new Color (backgroundColour.r, backgroundColour.g, backgroundColour.b, opacity);


		// *** UI DOG ANIMATION FOR LOGO ***
		if (logoEnterTimer > 0){
			logoEnterTimer ++;
		}
		// After 16 steps the logo jumps 50 per frame until x >= -200. It then eases toward 6 by
		// 1/6.5 of the remaining distance, at least 0.5 per frame, and is clamped at 0. For
		// example, from x = -200 the step is 206 / 6.5 ≈ 31.7.
		if (transitionPhase == 1 && logoEnterTimer > 16){
			if (logo.transform.localPosition.x < -200){
				logo.transform.Translate(new Vector2(50, 0));
			}else{
				float xMov = -(logo.transform.localPosition.x - 6f) / 6.5f;
				
				if (xMov < 0.5f){
					xMov = 0.5f;
				}
				
				logo.transform.Translate(new Vector2(xMov, 0));
				if (logo.transform.localPosition.x > 0){
					logo.transform.localPosition = new Vector3(0, logo.transform.localPosition.y, logo.transform.localPosition.z);
				}
			}
		}
		// Started by remove(): the logo moves 30 per frame, and past x = 500 both the overlay and
		// the logo are disabled.
		if (logoRemoveTimer > 0){
			logo.transform.Translate(new Vector2(30f, 0));
			if (logo.transform.localPosition.x > 500){
				gameObject.SetActive(false);
				logo.SetActive(false);
				logoRemoveTimer = 0;
			}
		}
	}

	public void setColour(Color c){
		backgroundColour = c;
	}

	public void remove(){
		// Calls made while a removal is running are ignored, so they do not restart it.
		if (logoRemoveTimer == 0){
			logoRemoveTimer = 1;
		}
	}

	IEnumerator LoadLevel(){
		// Yielding on the async operation suspends the coroutine until nextScene has loaded.
		asyncOp = Application.LoadLevelAsync(nextScene);
		yield return asyncOp;
	}
}
