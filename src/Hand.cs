/*
 * Moves a hand hazard diagonally at a fixed speed. The physics engine bounces it off walls, and
 * each step its velocity is then snapped back to a 45-degree diagonal of whichever quadrant it
 * ended up in. Start places it, picks the first diagonal from the rotation given through assign,
 * and registers it in the parent Level's hands list. Each collision shows a short clang animation
 * at the knife point, and touching a dog body kills the dog. While the game is frozen the hand is
 * pinned in place, and resetPosition returns it to its start point and start diagonal.
 */
using UnityEngine;

public class Hand : MonoBehaviour {
	const float speed = 50;
	enum DIRECTION {UP_LEFT = 0, UP_RIGHT=1,DOWN_LEFT=2, DOWN_RIGHT =3 };
	private Level level;
	private DIRECTION direction = DIRECTION.DOWN_RIGHT;
	public Transform knifeCenter;
	public Transform handCenter;
	public Sprite[] typeSprites;
	private GameObject clang;
	public Sprite[] clangSprites;
	private Rigidbody2D body;
	private DogController dog;

	private Vector3 posSave;
	private DIRECTION startDirection;

	private float rotation = 0;
	private int clangTimer = 0;

	private float xStart;
	private float yStart;

	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
	
		// The spawn is shifted by (+10, -10), and this shifted point, not the placed one, is what
		// resetPosition restores.
		xStart = transform.position.x + 10;
		yStart = transform.position.y - 10;
		transform.position = new Vector3 (xStart, yStart, transform.position.z);
		// rotation is read here, so assign must run before Start for it to matter; any value other
		// than 90, -90 or 180 leaves the default DOWN_RIGHT.
		if (rotation == 0) {
			direction = DIRECTION.DOWN_RIGHT;		
		}
		if(rotation == 90){
			direction = DIRECTION.UP_RIGHT;		
			}
		if(rotation == -90){
			direction = DIRECTION.DOWN_LEFT;
		}
		if(rotation == 180){
			direction = DIRECTION.UP_LEFT;		
		}
		startDirection = direction;

		body = GetComponent<Rigidbody2D>();
		setMotion();

		clang =  (GameObject)Instantiate (GameController.instance.getPrefab("clang"));
		clang.transform.parent = level.transform;

		clang.SetActive(false);

		level.hands.Add(this);
	}

	void setMotion(){
		if (direction == DIRECTION.DOWN_RIGHT) {
			body.velocity = new Vector2 (speed, -speed);			
		}
		if (direction == DIRECTION.UP_RIGHT) {
			body.velocity = new Vector2 (speed, speed);			
		}
		if (direction == DIRECTION.DOWN_LEFT) {			
			body.velocity = new Vector2 (-speed, -speed);
			
		}
		if (direction == DIRECTION.UP_LEFT) {
			body.velocity = new Vector2 (-speed, speed);			
			
		}
	}

	public void assign(float r, bool isFork = false){
		rotation = r;
		if (isFork) {
			SpriteRenderer sr = GetComponent<Renderer>() as SpriteRenderer;
			sr.sprite = typeSprites[1];
		}
	}

	void OnCollisionEnter2D(Collision2D collision){		
		if (collision.gameObject.tag == "dog body") {
			Vector2 point = collision.contacts [0].point;
			GameController.instance.dog.die(point);
		}

		if(clang == null)
			return;
		clang.SetActive(true);
		clang.transform.position = knifeCenter.position;	
		// Starting at 1, FixedUpdate shows clangSprites[0] through [7] over eight steps and hides
		// the clang when the counter reaches 9.
		clangTimer = 1;
		if(level == GameController.getCurrentLevel()){
			SoundManager.getInstance().playSound("hand_clang", 0.3f, false);
		}
	}

	void FixedUpdate () {
		if (GameController.instance.frozen) {			
		
			// Position is restored but velocity is not cleared, so the body resumes the same
			// motion once unfrozen.
			transform.localPosition = posSave;
			return;
		}
		posSave = transform.localPosition;

		if(clangTimer > 0){
			SpriteRenderer sr = clang.GetComponent<Renderer>() as SpriteRenderer;
			sr.sprite = clangSprites[clangTimer-1];
			clangTimer ++;

			if(clangTimer == 9){
				clangTimer = 0;
				clang.SetActive(false);
			}
		}
		// Physics may have flipped one velocity component on impact; the sign pair picks the new
		// diagonal, with zero counted as positive, and setMotion restores the full 50-per-axis
		// speed. For example, (-30, -42) after a wall hit becomes DOWN_LEFT, with z rotation -90
		// and velocity (-50, -50).
		if (body.velocity.x >= 0 && body.velocity.y < 0) {	
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			direction = DIRECTION.DOWN_RIGHT;		
			setMotion();
		}
		
		if (body.velocity.x >= 0 && body.velocity.y >= 0) {	
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
			direction = DIRECTION.UP_RIGHT;		
			setMotion();
		}

		if (body.velocity.x < 0 && body.velocity.y < 0) {	
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));			
			direction = DIRECTION.DOWN_LEFT;		
			setMotion();
		}
		
		if (body.velocity.x < 0 && body.velocity.y >= 0) {	
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
			direction = DIRECTION.UP_LEFT;		
			setMotion();
		}		
	}

	public void resetPosition(){
		transform.position = new Vector3 (xStart, yStart, transform.position.z);
		direction = startDirection;
		setMotion ();
	}
}
