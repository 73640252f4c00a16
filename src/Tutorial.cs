/*
 * Plays a looping swipe demonstration on a cycle counted in fixed steps. Swipes go up, right, down
 * and left, 90 steps apart. Each swipe moves this object, stretches a trailing line behind it,
 * then fades both out. At step 430 the object returns to its start position and the count
 * restarts. At step 59 it becomes visible and asks the transition to remove its logo. It
 * deactivates itself in Start when hasSeenTutorial is 1.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	// *** DRAG CONTROLLER ***
	private SpriteRenderer sr;
	private SpriteRenderer lineMidSr;
	private SpriteRenderer lineEndSr;
	public GameObject line;
	public GameObject lineEnd;
	public GameObject lineMid;

	// *** POSITION ANIMATION ***
	private Vector3 startPos;
	private int timer;

	// *** OPACITY ***
	private int swipeTimer = 0;
	private float opacity = 0f;
	private float lineOpacity = 0f;

	// *** LINE DRAW ANIMATION ***
	private float lineLength = 1f;

	// *** DIRECTION ***
	private enum DIRECTION {UP, RIGHT, DOWN, LEFT};
	private DIRECTION direction;

	private void Start(){
		sr = GetComponent<Renderer>() as SpriteRenderer;
		lineMidSr = lineMid.GetComponent<Renderer>() as SpriteRenderer;
		lineEndSr = lineEnd.GetComponent<Renderer>() as SpriteRenderer;

		setOpacity(0f);
		setLineOpacity(0f);
		startPos = transform.localPosition;
		if (GameController.instance.hasSeenTutorial == 1){
			gameObject.SetActive(false);
		}
	}

	private void FixedUpdate(){
		timer ++;
		if (timer == 59){
			setOpacity(1f);
			setLineOpacity(1f);
			GameController.instance.transition.remove();
		}if (timer == 60){
			startSwipe(DIRECTION.UP, new Vector2(0, 0));
		}if (timer == 150){
			startSwipe(DIRECTION.RIGHT, new Vector2(-50, -50));
		}if (timer == 240){
			startSwipe(DIRECTION.DOWN, new Vector2(-50, 50));
		}if (timer == 330){
			startSwipe(DIRECTION.LEFT, new Vector2(50, 50));
		}if (timer == 430){
			transform.localPosition = startPos;
			// The counter resets to 1, so every cycle replays from step 2, including the step-59
			// calls.
			timer = 1;
		}

		// *** DRAG CONTROLLER ***
		if (swipeTimer > 0){
			// For swipe steps 1–24 the object moves 5 units per step, 120 in all, and the line
			// grows 5 per step. The swipe counter resets to 0 at step 50.
			if (swipeTimer < 25){
				if (direction == DIRECTION.UP){
					transform.Translate(new Vector2(0, 5));
				}
				if (direction == DIRECTION.RIGHT){
					transform.Translate(new Vector2(5, 0));
				}
				if (direction == DIRECTION.DOWN){
					transform.Translate(new Vector2(0, -5));
				}
				if (direction == DIRECTION.LEFT){
					transform.Translate(new Vector2(-5, 0));
				}

				lineLength += 5f;
			}
			swipeTimer += 1;
			if (swipeTimer == 50){
				swipeTimer = 0;
			}
		}

		// *** FADE OPACITY ***
		if (swipeTimer >= 18){
			lineOpacity -= 0.08f;
			if (lineOpacity < 0){
				lineOpacity = 0;
			}
			setLineOpacity(lineOpacity);
		}
		if (swipeTimer >= 35){
			opacity -= 0.2f;
			if (opacity < 0){
				opacity = 0;
			}
			setOpacity(opacity);
		}

		// *** REDUCE LINE LENGTH ***
		if (swipeTimer == 0 || swipeTimer > 18){
			lineLength -= 9f;
			if (lineLength < 1f){
				lineLength = 1f;
			}
		}

		// *** UPDATE LINE GRAPHICS ***
		Vector3 scale = lineMid.transform.localScale;
		scale.y = lineLength;
		scale.x = 1f;
		lineMid.transform.localScale = scale;
		lineEnd.transform.localPosition = new Vector3(lineEnd.transform.localPosition.x, -lineLength, lineEnd.transform.localPosition.z);
	}

	/// <summary>
	/// The line is rotated so its local -y side, where lineEnd sits, points away from the movement.
	/// For example, -90° on a right swipe puts the tail on the left.
	/// </summary>
	private void startSwipe(DIRECTION dir, Vector2 offset){
		transform.Translate(offset);
		swipeTimer = 1;
		direction = dir;
		setOpacity(1f);
		setLineOpacity(1f);
		lineLength = 1f;
		
		// ** REORIENTATE THE LINE **
		if (dir == DIRECTION.UP){
			line.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		}
		if (dir == DIRECTION.RIGHT){
			line.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -90f));
		}
		if (dir == DIRECTION.DOWN){
			line.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
		}
		if (dir == DIRECTION.LEFT){
			line.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
		}
	}

	private void setOpacity(float op){
		opacity = op;
		sr.color = new Color(1, 1, 1, op);
	}

	private void setLineOpacity(float op){
		lineOpacity = op;
		lineMidSr.color = new Color(1, 1, 1, op);
		lineEndSr.color = new Color(1, 1, 1, op);
	}

	public void deactivate(){
		gameObject.SetActive(false);
	}
}
