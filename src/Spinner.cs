/*
 * Moves along its path and reverses when the probe on its leading side touches ground. Each fixed
 * tick it animates from the shared game timer, advances through the base class, then tests a
 * 2-unit circle at the probe for its current direction against groundCollisionMask and switches
 * direction on a hit.
 */
using UnityEngine;

public class Spinner : EntityOnPath {
	public Sprite[] spinnerSprites;
	private SpriteRenderer spriteRenderer;
	public Transform colliderTop,colliderBottom,colliderRight,colliderLeft;
	public LayerMask groundCollisionMask;
	
	private int timer = 0;
	private int collisionTimer = 0;
	// Use this for initialization

	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		spriteRenderer = GetComponent<Renderer>() as SpriteRenderer;
		// Offsets by half a tile (10 units) right and down.
		transform.Translate(new Vector2(10, -10));
		speed = 1;
	}
	
	public override void FixedUpdate()
	{
		// Set before the frozen check, so the three-frame spin keeps animating while frozen,
		// changing every 2 ticks.
		spriteRenderer.sprite = spinnerSprites[(GameController.instance.timer/2)%3];
		if(GameController.instance.frozen) return;
		timer++;
		collisionTimer++;
		base.FixedUpdate();
		if(direction == DIRECTIONS.RIGHT) {
			Collider2D col = Physics2D.OverlapCircle(colliderRight.position, 2f, groundCollisionMask);
			// collisionTimer must exceed 20, so at least 21 ticks pass between bounces, which
			// stops the spinner flipping back while still touching ground; the sound plays only
			// for a spinner in the current level.
			if(col && collisionTimer > 20) {
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.getInstance().playSound("crossbounce",1f,false);
			}	
		}else if(direction == DIRECTIONS.LEFT) {
			Collider2D col = Physics2D.OverlapCircle(colliderLeft.position, 2f, groundCollisionMask);
			if(col && collisionTimer > 20) {
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.getInstance().playSound("crossbounce",1f,false);
			}
		}else if(direction == DIRECTIONS.UP) {
			Collider2D col = Physics2D.OverlapCircle(colliderTop.position, 2f, groundCollisionMask);
			if(col && collisionTimer > 20) {
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.getInstance().playSound("crossbounce",1f,false);
			}
		}else if(direction == DIRECTIONS.DOWN) {
			Collider2D col = Physics2D.OverlapCircle(colliderBottom.position, 2f, groundCollisionMask);
			if(col && collisionTimer > 20) {
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.getInstance().playSound("crossbounce",1f,false);
			}
		}

	}
}
