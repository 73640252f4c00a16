/*
 * Lets the dog press a coloured floor button on the current level. A press or release is found
 * each tick from the dog's body parts, and only changes of state act. When every button of a
 * colour is pressed, that colour's non-key doors open; when one is released, they close.
 */
using UnityEngine;

public class DoorButton : MonoBehaviour {

	private Level level;
	public Sprite[] sprites;

	public enum COLOUR {
		BLUE,GREEN,PINK,YELLOW
	}
	public COLOUR colour;
	public bool activated = false;
	public bool staysActivated = false;

	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
	}

	void FixedUpdate () {
		// only track collisions if on current level.
		if (level != GameController.getCurrentLevel()) {
			return;
		}
		bool somethingOnTheButton = false;
		DogController d = GameController.instance.dog;
		// if dog is null we can stop there
		if (d == null) {
			return;
		}
		// The pressure area is the tile shrunk by 2 units on each side; any overlapping body part
		// counts.
		Rect r = new Rect(transform.position.x + 2, transform.position.y - 2, Tile.TILE_RESOLUTION -4, Tile.TILE_RESOLUTION - 4);
		Vector2 hitPoint = Vector2.zero;
		for (int i=0 ; i<d.bodyParts.Count ; i++)
		{		
			if (d.bodyParts[i].collisionWithRectangle(r, ref hitPoint))
			{
				somethingOnTheButton = true;
			}
		}
		if (somethingOnTheButton == false) {
			if (activated) {
				deactivate();
			}
		}
		else if (activated == false) {
			activate();
		}
	}

	private bool allColourActivated (COLOUR c) {
		bool allActive = true;
		// Scans the current level's button list; it returns true when no unpressed button of
		// colour c is in it.
		for (int i=0 ; i<GameController.getCurrentLevel().buttons.Count ; i++) {
			if (GameController.getCurrentLevel().buttons[i].activated==false && GameController.getCurrentLevel().buttons[i].colour==c) {
				allActive = false;
			}
		}
		return allActive;
	}

	private void activate () {
		if (activated == false) {
			activated = true;
			SpriteRenderer sr = gameObject.GetComponent<Renderer>() as SpriteRenderer;
			sr.sprite = sprites[1];
			SoundManager.getInstance().playSound("door_button_bip", 1f, false);
			if (allColourActivated(colour)) {
				// The default withButton keeps key doors shut.
				Door.openAllDoors(colour);
			}
		}
	}

	private void deactivate () {
		if (activated) {
			activated = false;
			SpriteRenderer sr = gameObject.GetComponent<Renderer>() as SpriteRenderer;
			sr.sprite = sprites[0];
			SoundManager.getInstance().playSound("door_button_bip", 1f, false);
			if (allColourActivated(colour)==false) {
				Door.closeAllDoors(colour);
			}
		}
	}
}
