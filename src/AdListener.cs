using UnityEngine;

/// <summary>
/// Receives the result of a rewarded video, started from the challenge popup (which stays open
/// while the game is paused) or from the checkpoint popup (closed before the ad).
/// </summary>
public class AdListener : MonoBehaviour
{
	public void VideoWatched()
	{
		if(GameController.inChallenge)
		{
			// Closing the popup lets the get-ready countdown run; the challenge unpauses when it starts.
			GameController.instance.ui.challengePopup.deactivate();
			// The popup locked its watch button for the ad; the next entry offers it again.
			GameController.instance.ui.challengePopup.watchButton.setClickable(true);
		}
		else
		{
			GameController.getCurrentLevel().dogHousePad.unlock();
		}
		restoreMusic();
	}
	public void VideoNotWatched()
	{
		if(GameController.inChallenge)
		{
			// Same as the popup's close button.
			GameController.instance.ui.challengePopup.deactivate();
			GameController.instance.ui.challengePopup.watchButton.setClickable(true);
			GameController.instance.unpauseGame();
			GameController.instance.dog.state = DogController.STATE.HEAD_RETRACTING;
		}
		restoreMusic();
	}
	private void restoreMusic()
	{
		// Both popups fade the music to 0 when the ad starts.
		SoundManager.getInstance().fadeOutMusic(0.9f, 0.04f);
	}
}
