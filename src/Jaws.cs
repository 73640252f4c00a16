/*
 * Drives a biting enemy that follows a path through its EntityOnPath base and turns around when
 * its leading edge touches ground. On each change of direction it plays a five-frame turn
 * animation and pauses path movement until the turn ends. It then loops a bite animation while
 * orienting the sprite to the heading. Each direction has its own probe transform, and a ground
 * hit at the probe for the current heading calls switchDirection.
 */
using UnityEngine;

public class Jaws : EntityOnPath {
	public GameObject spriteGo;
	public Sprite[] biteSprites;
	public Sprite[] turnSprites;
	public Transform colliderTop;
	public Transform colliderBottom;
	public Transform colliderRight;
	public Transform colliderLeft;

	public LayerMask groundCollisionMask;
	
	SpriteRenderer spriteRenderer;
	int runTimer = 0;
	int collisionTimer = 0;
	int turnTimer = 0;
	DIRECTIONS lastDirection;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		spriteRenderer =  spriteGo.GetComponent<SpriteRenderer>();
		// Shifts the object by (+10, -10) from where it was placed.
		transform.Translate(new Vector2(10, -10));
	}

	public void assignPos(int xt, int yt){
		xTile = xt;
		yTile = yt;
	}

	public override void FixedUpdate () {
		if (GameController.instance.frozen)
			return;
		// Any direction change, including one made by switchDirection below, restarts the turn
		// animation on the next step.
		if (lastDirection != direction) {
			runTimer = 0;
			turnTimer = 1;
			lastDirection = direction;
		}
		if (turnTimer > 0) {
			spriteRenderer.sprite = turnSprites[turnTimer-1];
			turnTimer++;
			// turnTimer 1 to 5 shows turnSprites[0] to [4]; after the increment from 5 to 6 the
			// turn ends and the bite loop starts.
			if(turnTimer-1 == 5){				
				turnTimer =0;
				runTimer = 1;
			}
		} else {
			if (direction == DIRECTIONS.UP) {
				Vector3 scale = spriteGo.transform.localScale;
				scale.x =1 ;
				spriteGo.transform.localScale = scale;

				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, -90));
				spriteGo.transform.rotation = rotation;
			} else if (direction == DIRECTIONS.DOWN) {
				Vector3 scale = spriteGo.transform.localScale;
				scale.x =1 ;
				spriteGo.transform.localScale = scale;

				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 90));
				spriteGo.transform.rotation = rotation;
			}
			if (direction == DIRECTIONS.RIGHT) {
				Vector3 scale = spriteGo.transform.localScale;
				scale.x =-1 ;
				spriteGo.transform.localScale = scale;
				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				spriteGo.transform.rotation = rotation;
			} else if (direction == DIRECTIONS.LEFT) {
				Vector3 scale = spriteGo.transform.localScale;
				scale.x =1;
				spriteGo.transform.localScale = scale;
				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				spriteGo.transform.rotation = rotation;
			}

			// Each bite sprite is held for two steps, so the ten-sprite loop takes twenty steps.
			spriteRenderer.sprite = biteSprites[(runTimer/2)%10];
			runTimer ++;
		}
		if (GameController.instance.frozen)
			return;
		collisionTimer ++;
		// Path movement is skipped while turning, so the jaws stand still during the turn
		// animation.
		if(turnTimer == 0)
			base.FixedUpdate ();

		if(direction == DIRECTIONS.RIGHT){
			Collider2D col = Physics2D.OverlapCircle((Vector2)colliderRight.position, 5, groundCollisionMask);
			// collisionTimer must exceed 20 steps since the last switch, so a probe that still
			// overlaps ground right after turning does not flip the direction straight back.
			if(col && collisionTimer > 20){
				switchDirection();
				collisionTimer = 0;
			}
		}else if(direction == DIRECTIONS.LEFT){
			Collider2D col = Physics2D.OverlapCircle((Vector2)colliderLeft.position, 5, groundCollisionMask);
			if(col && collisionTimer > 20){
				switchDirection();	
				collisionTimer = 0;
			}
		}else if(direction == DIRECTIONS.UP){
			Collider2D col = Physics2D.OverlapCircle((Vector2)colliderTop.position, 5, groundCollisionMask);
			if(col && collisionTimer > 20){
				switchDirection();	
				collisionTimer = 0;
			}
		}else if(direction == DIRECTIONS.DOWN){
			Collider2D col = Physics2D.OverlapCircle((Vector2)colliderBottom.position, 5, groundCollisionMask);
			if(col && collisionTimer > 20){
				switchDirection();	
				collisionTimer = 0;
			}
		}
	}
}
