using UnityEngine;

/// <summary>
/// "Share to get free gems" popup, opened when the dog lands on the free-gems pad. Sharing marks the
/// reward as pending; it is credited when the app comes back from the share sheet.
/// </summary>
public class SharePopup : MonoBehaviour
{
	public static bool waitingForReward;

	public SimpleButton shareButton;
	public SimpleButton closeButton;

	private int openTimer;
	private void Start()
	{
		transform.localPosition = new Vector3(0.0f, 0.0f, 0);
		gameObject.SetActive(false);
	}
	private void Update()
	{
		if(openTimer > 0)
		{
			Vector3 scale = transform.localScale;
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
			close();
		}
		if(shareButton.isPressed())
		{
			waitingForReward = true;
			GameServices.SocialShareWithScreenshot("generic", "My stretchy dog is munching its way through a world of desserts. Come and play!");
		}
	}
	public void activate()
	{
		// Calls during the open animation are ignored.
		if(openTimer == 0)
		{
			openTimer = 1;
			gameObject.SetActive(true);
			Vector3 scale = transform.localScale;
			scale.x = 1.1f;
			scale.y = 1.1f;
			transform.localScale = scale;
			SoundManager.getInstance().playSound("menu_open", 0.7f, false);
			GameServices.TrackScreenView("Share Popup");
		}
	}
	public bool isOpen()
	{
		return gameObject.activeInHierarchy;
	}
	public void close()
	{
		// A popup closed during its open animation must be able to open again.
		openTimer = 0;
		gameObject.SetActive(false);
	}
}
