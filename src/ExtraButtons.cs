/*
 * Slides a row of four buttons in from above the camera's normal view and out again, and runs each
 * button's action. enter and exit set timers that Update advances. Entering moves down 10 units a
 * step until near cameraZoomNormalSize - 20, then eases onto that height. Exiting moves up 10 a
 * step until cameraZoomNormalSize + 40, then deactivates the object. Each frame, a held button is
 * drawn 4 units lower. The achievements button shows a greyed-out sprite while no player is signed
 * in.
 */
using UnityEngine;
public class ExtraButtons : MonoBehaviour
{
	public SimpleButton achievementsButton;
	public SimpleButton shareButton;
	public SimpleButton removeAdsButton;
	public SimpleButton ralnozoButton;
	
	public Sprite achievementGreyedOutSprite;
	public Sprite achievementNormalSpriteUp;
	public Sprite achievementNormalSpriteDown;

	private float yPos;
	private int enterTimer;
	private int exitTimer;
	private void Start()
	{
		// The achievements button's height is used as the rest height for all four buttons, so
		// they must share it.
		yPos = achievementsButton.transform.localPosition.y;
	}
	private void Update()
	{
		if(enterTimer > 0)
		{
			enterTimer++;
			if(transform.localPosition.y > GlobalSettings.cameraZoomNormalSize - 10)
			{
				transform.localPosition += new Vector3(0, -10, 0);
			}
			else
			{
				// The slow phase starts within 10 units of the target. Each step is a third of the
				// remaining distance, with a floor of 1. From 9 units away the steps are 3, 2,
				// 1.33, then 1 until the target is passed.
				float ym = (transform.localPosition.y - (GlobalSettings.cameraZoomNormalSize - 20)) / 3.0f;
				if(ym > 10)
				{
					ym = 10;
				}
				if(ym < 1)
				{
					ym = 1;
				}
				transform.localPosition += new Vector3(0, -ym, 0);
			}
			// Any overshoot is snapped to the target exactly, and the entry ends there.
			if(transform.localPosition.y <= GlobalSettings.cameraZoomNormalSize - 20)
			{
				transform.localPosition = new Vector3(transform.localPosition.x, GlobalSettings.cameraZoomNormalSize - 20, transform.localPosition.z);
				enterTimer = 0;
			}
		}
		else if(exitTimer > 0)
		{
			exitTimer++;
			// Subtracting a negative offset moves the row up 10 units a frame.
			transform.localPosition -= new Vector3(0, -10, 0);
			if(transform.localPosition.y >= GlobalSettings.cameraZoomNormalSize + 40)
			{
				transform.localPosition = new Vector3(transform.localPosition.x, GlobalSettings.cameraZoomNormalSize + 40, transform.localPosition.z);
				gameObject.SetActive(false);
				exitTimer = 0;
			}
		}
		if(achievementsButton.isDown())
		{
			achievementsButton.transform.localPosition = new Vector3(achievementsButton.transform.localPosition.x, yPos - 4, achievementsButton.transform.localPosition.z);
		}
		else
		{
			achievementsButton.transform.localPosition = new Vector3(achievementsButton.transform.localPosition.x, yPos, achievementsButton.transform.localPosition.z);
		}
		if(shareButton.isDown())
		{
			shareButton.transform.localPosition = new Vector3(shareButton.transform.localPosition.x, yPos - 4, shareButton.transform.localPosition.z);
		}
		else
		{
			shareButton.transform.localPosition = new Vector3(shareButton.transform.localPosition.x, yPos, shareButton.transform.localPosition.z);
		}
		if(removeAdsButton.isDown())
		{
			removeAdsButton.transform.localPosition = new Vector3(removeAdsButton.transform.localPosition.x, yPos - 4, removeAdsButton.transform.localPosition.z);
		}
		else
		{
			removeAdsButton.transform.localPosition = new Vector3(removeAdsButton.transform.localPosition.x, yPos, removeAdsButton.transform.localPosition.z);
		}
		if(ralnozoButton.isDown())
		{
			ralnozoButton.transform.localPosition = new Vector3(ralnozoButton.transform.localPosition.x, yPos - 4, ralnozoButton.transform.localPosition.z);
		}
		else
		{
			ralnozoButton.transform.localPosition = new Vector3(ralnozoButton.transform.localPosition.x, yPos, ralnozoButton.transform.localPosition.z);
		}
		if(ralnozoButton.isPressed())
		{
			CrossPromotion.instance.OpenMoreRalnozo();
		}
		if(achievementsButton.isPressed())
		{
			if(GameServices.IsPlayerSignedIn())
			{
				GameServices.ShowAchievements();
			}
			else
			{
				GoogleSignoutListener.signIn();
			}
		}
		if(shareButton.isPressed())
		{
			// The share text depends on whether the current level has a doghouse pad. With one,
			// the text includes the display number from LevelSelect.getCheckpointDisplayNumber.
			if(GameController.getCurrentLevel().dogHousePad)
			{
				int checkpoint = LevelSelect.getCheckpointDisplayNumber(GameController.currentLevelIndex);
				GameServices.SocialShareWithScreenshot("generic", "I've reached doghouse " + checkpoint + " at Silly Sausage! Check it out! #Ralnozo http://www.games.example/mobile/?app=sillysausagedoggydessert 🐾");
			}
			else
			{
				GameServices.SocialShareWithScreenshot("generic", "Really enjoying Silly Sausage! Check it out! #Ralnozo http://www.games.example/mobile/?app=sillysausagedoggydessert 🐾");
			}
		}
		if(removeAdsButton.isPressed())
		{
			GameServices.RemoveAdsInApp();
		}
		// The sprites are set and redrawn every frame, so the button follows sign-in changes while
		// the row is open.
		if(GameServices.IsPlayerSignedIn())
		{
			achievementsButton.spriteUp = achievementNormalSpriteUp;
			achievementsButton.spriteDown = achievementNormalSpriteDown;
		}
		else
		{
			achievementsButton.spriteUp = achievementGreyedOutSprite;
			achievementsButton.spriteDown = achievementGreyedOutSprite;
		}
		achievementsButton.updateGraph();
	}
	public void setOpacity(float opacity)
	{
		// While the achievements button is inactive, no button's opacity changes, the other three
		// included.
		if(achievementsButton.gameObject.activeInHierarchy == false)
		{
			return;
		}
		achievementsButton.spriteRenderer.color = new Color(1, 1, 1, opacity);
		shareButton.spriteRenderer.color = new Color(1, 1, 1, opacity);
		removeAdsButton.spriteRenderer.color = new Color(1, 1, 1, opacity);
		ralnozoButton.spriteRenderer.color = new Color(1, 1, 1, opacity);
	}
	public void enter()
	{
		// Repeat enter calls are ignored while sliding in. Clearing exitTimer cancels an exit in
		// progress. Reactivating the object lets Update run again after an exit has hidden it.
		if(enterTimer == 0)
		{
			enterTimer = 1;
			exitTimer = 0;
			gameObject.SetActive(true);
		}
	}
	public void exit()
	{
		if(exitTimer == 0)
		{
			exitTimer = 1;
			enterTimer = 0;
		}
	}
	public bool isOpen()
	{
		return gameObject.activeInHierarchy;
	}
}
