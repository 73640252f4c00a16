/*
 * Shows a popup that offers a challenge unlock by watching an ad, and reports screen views and
 * presses to GameServices. activate shows the popup at 110% scale, and Update scales it back down
 * to 1 over the following frames. Closing hides the popup, unpauses the game and sets the dog to
 * HEAD_RETRACTING. A watch press starts the ad through WatchAdButton, makes the button unclickable
 * and fades the music out.
 */
using UnityEngine;
public class ChallengePopup : MonoBehaviour
{
	public SimpleButton watchButton;
	public SimpleButton closeButton;
	public GameObject watchGreyedOut;
	
	private int openTimer;
	private void Start()
	{
		transform.localPosition = new Vector3(0.0f, 0.0f, 0);
		gameObject.SetActive(false);
		watchGreyedOut.SetActive(false);
	}
	private void Update()
	{
		if(openTimer > 0)
		{
			Vector3 scale = transform.localScale;
			// The scale is computed before the timer steps. openTimer 1 gives 1.1, then 1.08,
			// 1.06, 1.04 and 1.02, and at 6 it gives 1.0, which ends the animation.
			scale.x = 1 + (6 - openTimer) / 50.0f;
			scale.y = 1 + (6 - openTimer) / 50.0f;
			openTimer++;
			if(scale.x <= 1)
			{
				openTimer = 0;
				scale.x = 1;
				scale.y = 1;
			}
			transform.localScale = scale; 
		}
		if(closeButton.isPressed())
		{
			deactivate();
			GameController.instance.unpauseGame();
			GameController.instance.dog.state = DogController.STATE.HEAD_RETRACTING;
			GameServices.TrackEvent("Unlock Checkpoint", "close popup", string.Empty);
		}
		if(watchButton.isPressed())
		{
			watchButton.gameObject.GetComponent<WatchAdButton>().onPressed();
			watchButton.setClickable(false);
			SoundManager.getInstance().fadeOutMusic(0.0f, 0.25f);
			GameServices.TrackEvent("Unlock Challenge", "Watched Ad", string.Empty);
		}
	}
	public void activate()
	{
		// While the open animation runs, repeat calls are ignored.
		if(openTimer == 0)
		{
			openTimer = 1;
			gameObject.SetActive(true);
			Vector3 scale = transform.localScale;
			scale.x = 1.1f;
			scale.y = 1.1f;
			transform.localScale = scale;
			SoundManager.getInstance().playSound("menu_open", 0.7f, false);
			watchButton.gameObject.GetComponent<WatchAdButton>().setState();
			GameServices.TrackScreenView("Challenge Popup");
		}
	}

	public void deactivate()
	{
		// A popup closed during its open animation must be able to open again.
		openTimer = 0;
		gameObject.SetActive(false);
	}
}
