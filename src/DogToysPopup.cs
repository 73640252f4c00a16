/*
 * Shows a popup that lists the dog toys, drawing each with its collected or not-collected sprite
 * when it opens. activate sets it to 110% scale, and Update steps the scale back down to 1. The
 * close button hides it and unpauses the game.
 */
using UnityEngine;
public class DogToysPopup : MonoBehaviour
{
	public SimpleButton closeButton;
	public GameObject[] toys;
	public Sprite[] collectedSprites;
	public Sprite[] notCollectedSprites;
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
			deactivate();
			GameController.instance.unpauseGame();
		}
	}
	public void activate()
	{
		if(openTimer == 0)
		{
			openTimer = 1;
			gameObject.SetActive(true);
			Vector3 scale = transform.localScale;
			scale.x = 1.1f;
			scale.y = 1.1f;
			transform.localScale = scale;
			// The count of 15 is fixed, so toys, collectedSprites and notCollectedSprites must
			// each hold at least 15 entries. Index i refers to the same toy in all three arrays
			// and in DogToyCollectible.
			for(int i = 0; i < 15; ++i)
			{
				if(DogToyCollectible.getToyCollected(i))
				{
					toys[i].GetComponent<SpriteRenderer>().sprite = collectedSprites[i];
				}
				else
				{
					toys[i].GetComponent<SpriteRenderer>().sprite = notCollectedSprites[i];
				}
			}
			SoundManager.getInstance().playSound("menu_open", 0.7f, false);
			GameServices.TrackScreenView("Dog Toy Popup");
		}
	}

	public void deactivate()
	{
		// A popup closed during its open animation must be able to open again.
		openTimer = 0;
		gameObject.SetActive(false);
	}
}
