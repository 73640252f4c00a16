/*
 * Shows and hides a flame on a 280-tick cycle driven by the global timer, killing the dog while
 * the flame burns.
 */
using UnityEngine;

public class Flame : MonoBehaviour {

	private const int FLAME_TIMER = 140;
	// the flame is hidden to the player 'time - time below'
	private Level level;
	public Sprite[] sprites;
	private SpriteRenderer sr;
	private BoxCollider2D collider;
	
	private float xPos,yPos;

	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		sr = gameObject.GetComponent<Renderer>() as SpriteRenderer;
		collider = gameObject.GetComponent<BoxCollider2D>();
	}

	public void assignPos () {
		xPos = transform.localPosition.x;
		yPos = transform.localPosition.y;
	}
	
	void FixedUpdate () {
		// Half the timer modulo 140: steps 0 to 70 hidden; 71 and 72 show frame 0 with the
		// collider on; then frames 1 and 2 alternate; 138 and 139 show frames 3 and 4.
		int timer = (GameController.instance.timer/2) % FLAME_TIMER;
		if (timer<71) {
			sr.enabled = false;
			collider.enabled = false;
		}
		else {
			sr.enabled = true;
			int litTick = timer - 71;
			if (litTick < 2) {
				sr.sprite = sprites[0];
				collider.enabled = true;
			}
			else if (litTick <= 66) {
				sr.sprite = sprites[litTick%2 + 1];
			}
			else {
				sr.sprite = sprites[litTick  - 67 + 3];
				collider.enabled = false;
			}
			// check if dog is underneath (only when flame is on)
			if (litTick >= 2) {
				DogController dog = GameController.instance.dog;
				Vector2 hitPoint = Vector2.zero;
				for (int j = 0 ; j<dog.bodyParts.Count ; j++)
				{		
					if (dog.bodyParts[j].collisionWithCircle(new Vector2(xPos + level.transform.position.x + Tile.TILE_RESOLUTION  / 2, yPos - Tile.TILE_RESOLUTION / 2), Tile.TILE_RESOLUTION  / 2, ref hitPoint))
					{
						dog.die(hitPoint);
					}
				}
			}
		}
	}
}
