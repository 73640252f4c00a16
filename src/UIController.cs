/*
 * Holds references to the UI panels. Each customUpdate call advances a pending open timer and
 * rescales the UI root. A timer set to 1 opens its panel on the 19th following call.
 */
using UnityEngine;

public class UIController : MonoBehaviour {
	public UIDog uiDog;
	public PauseMenu pauseMenu;
	public SimpleButton cogButton;
	public GameObject gemCounter;
	public TextComponent gemCount;
	public LevelSelect levelSelect;
	public Checkpoint checkpoint;
	public Store store;
	public ExtraButtons extraButtons;

	public Tutorial tutorial;
	public TutorialKeys tutorialKeys;

	public TextComponent challengeTimer;
	public ChallengePopup challengePopup;
	public GameObject hotdog;
	public GameObject timeOut;
	public Sprite[] hotDogSprites;

	public SharePopup sharePopup;
	public int openLevelSelectTimer;
	public int openDogToyPopupTimer;
	public GameObject darkBackground;

	public DogToysPopup dogToysPopup;

	private void Start () {
		
	}

	public void customUpdate(){
		if (openLevelSelectTimer > 0){
			openLevelSelectTimer ++;
			if (openLevelSelectTimer == 20){
				openLevelSelectTimer = 0;

				levelSelect.activate();
			}
		}else if (openDogToyPopupTimer > 0){
			openDogToyPopupTimer ++;
			if (openDogToyPopupTimer == 20){
				openDogToyPopupTimer = 0;

				GameController.instance.ui.dogToysPopup.activate();
			}
		}

		// In the game the UI scales with camera zoom so it keeps its on-screen size; for example,
		// orthographic size 150 over a normal size of 100 gives 1.5. Without a GameController the
		// title scale is used instead.
		if (GameController.instance != null){
			float size = Camera.main.orthographicSize;
			Vector3 scale = transform.localScale;
			scale.x = size / GlobalSettings.cameraZoomNormalSize;
			scale.y = size / GlobalSettings.cameraZoomNormalSize;
			transform.localScale = scale;
		}else{
			Vector3 scale = transform.localScale;
			scale.x = TitleScreen.titleUIScale;
			scale.y = TitleScreen.titleUIScale;
			transform.localScale = scale;
		}
	}
}
