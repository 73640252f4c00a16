using UnityEngine;

/// <summary>
/// Gem shop, opened when the player cannot pay for a checkpoint. Buying goes through the platform
/// purchase.
/// </summary>
public class Store : MonoBehaviour
{
	public SimpleButton buyButton;
	public SimpleButton closeButton;

	private void Start()
	{
		gameObject.SetActive(false);
	}
	private void Update()
	{
		if(closeButton.isPressed())
		{
			gameObject.SetActive(false);
		}
		if(buyButton.isPressed())
		{
			GameServices.BuyInApp("gems");
		}
	}
	public void open()
	{
		gameObject.SetActive(true);
		SoundManager.getInstance().playSound("menu_open", 0.7f, false);
	}
}
