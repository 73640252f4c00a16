/*
 * Shows a popup that unlocks the current level's doghouse pad, either for gems or for an ad. open
 * takes the cost from GameController.levelParameters at currentLevelIndex, shows the popup at 110%
 * scale and starts the scale-in that Update advances. Update then handles close, pay, ad and
 * Escape input. Paying deducts the cost, writes the new total to PlayerPrefs under "total gems",
 * saves, and unlocks the pad. With too few gems it opens the store instead.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public SimpleButton watchAdButton;
	public GameObject watchAdGreyButton;
	public SimpleButton payButton;
	public SimpleButton closeButton;
	public TextComponent gemCost;
	/// <summary>
	/// Captured once in Start, this is the height the cost label returns to after the pay button is
	/// released.
	/// </summary>
	private float gemCostPosY;
	private int cost;
	private int openTimer;
	
	private void Start()
	{
		transform.localPosition = new Vector3(0.0f, 16.0f, 0);
		gameObject.SetActive(false);
		gemCostPosY = gemCost.transform.localPosition.y;
	}
	private void Update()
	{
		if(openTimer > 0)
		{
			// Here the timer steps before the scale is computed, so the first Update already shows
			// 1.08. The scale reaches 1.0 when openTimer is 6, after five updates.
			openTimer++;
			Vector3 scale = transform.localScale;
			scale.x = 1 + (6 - openTimer) / 50.0f;
			scale.y = 1 + (6 - openTimer) / 50.0f;
			if(scale.x <= 1)
			{
				openTimer = 0;
				scale.x = 1;
				scale.y = 1;
			}
			transform.localScale = scale; 
		}
		if (closeButton.isPressed())
		{
			close();
		}
		if(payButton.isPressed())
		{
			// A cost equal to the balance is accepted and leaves zero gems.
			if(GameController.instance.totalGems >= cost)
			{
				GameController.instance.totalGems -= cost;
				GameController.instance.ui.gemCount.setStringValue(GameController.instance.totalGems.ToString());
				PlayerPrefs.SetInt("total gems", GameController.instance.totalGems);
				PlayerPrefs.Save();
				GameController.getCurrentLevel().dogHousePad.unlock();
				close();
				GameServices.TrackEvent("Unlock Checkpoint", "Paid Gems", string.Empty);
			}
			else
			{
				GameController.instance.ui.store.open();
			}
		}
		if(watchAdButton.isPressed())
		{
			close();
			watchAdButton.gameObject.GetComponent<WatchAdButton>().onPressed();
			SoundManager.getInstance().fadeOutMusic(0.0f, 0.15f);
			GameServices.TrackEvent("Unlock Checkpoint", "Watched Ad", string.Empty);
		}
		if(payButton.isDown())
		{
			// While the pay button is held, the cost label sits 4 units below its saved height. It
			// goes back on release.
			gemCost.transform.localPosition = new Vector3(gemCost.transform.localPosition.x, gemCostPosY - 4, gemCost.transform.localPosition.z);
		}
		else
		{
			gemCost.transform.localPosition = new Vector3(gemCost.transform.localPosition.x, gemCostPosY, gemCost.transform.localPosition.z);
		}
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			close();
		}
	}
	public void open()
	{
		if(openTimer == 0)
		{
			SoundManager.getInstance().playSound("menu_open", 0.7f, false);
			openTimer = 1;
			gameObject.SetActive(true);
			Vector3 scale = transform.localScale;
			scale.x = 1.1f;
			scale.y = 1.1f;
			transform.localScale = scale;
			// The cost is fixed on each open and then kept in cost, so pay compares against it.
			cost = GameController.levelParameters[GameController.currentLevelIndex].cost;
			gemCost.setStringValue(cost.ToString());
			watchAdButton.gameObject.GetComponent<WatchAdButton>().setState();
			GameServices.TrackScreenView("Checkpoint");
		}
	}
	public void close()
	{
		// A popup closed during its open animation must be able to open again.
		openTimer = 0;
		gameObject.SetActive(false);
	}
	public bool isOpen()
	{
		return gameObject.activeInHierarchy;
	}
}
