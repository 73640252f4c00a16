/*
 * Makes a jelly tile that redirects the dog and cherry bombs according to the tile's rotation, and
 * plays a wobble that spreads to neighbouring jelly tiles. onBump plays a sound, starts the wobble
 * and arms a timer, so the next FixedUpdate bounces the dog. A cherry bomb collision is redirected
 * at once. bounceDirection maps an incoming direction to an outgoing one, and spread passes the
 * wobble to all eight surrounding tiles in the parent Level.
 */
using UnityEngine;

public class JellyTile : Tile {
	public Sprite[] bounceSprites;
	int rotation;
	int animTimer = 0;
	int bounceDogTimer = 0;
	
	public override void Start () {
		base.Start ();	
		// rotation is the z angle rounded to a whole degree in 0..359; only 0, 90, 180 and 270
		// deflect anything in bounceDirection.
		rotation = (int)Mathf.Round(transform.eulerAngles.z) % 360;
	}

	void FixedUpdate () {
		if (bounceDogTimer > 0) {
			if(bounceDogTimer == 1){
				DogController dog = GameController.instance.dog;
				// The direction used is that of the last entry in dog.bodyParts. The bounce fires
				// only on the step where the timer is 1, and the timer then keeps counting until
				// the wobble ends.
				DogController.DIRECTION direction = bounceDirection(dog.bodyParts[dog.bodyParts.Count-1].direction);
				dog.bounceOnJelly(direction);
			}
			bounceDogTimer ++;
		}
		
		if (animTimer > 0) {
			if(bounceSprites.Length > 0){
				GetComponent<SpriteRenderer>().sprite = bounceSprites[animTimer/2];
				animTimer ++;
				// animTimer 1 to 43 shows bounceSprites[0] to [21], two steps per sprite. At 44
				// the wobble ends, the dog timer is cleared and sprite 0 is restored, so at least
				// 22 sprites are needed.
				if(animTimer/2 == 22){
					animTimer = 0;
					bounceDogTimer = 0;
					GetComponent<SpriteRenderer>().sprite = bounceSprites[0];
				}
			}
		}
	}

	public void animateBounce(){
		// The zero check lets each tile join a wave only once. Because animTimer is set before
		// spread runs, neighbours that call back into this tile stop here, so the wave reaches
		// each connected jelly tile one time.
		if (animTimer == 0) {
			animTimer =1;
			spread ();
		}
	}

	public DogController.DIRECTION bounceDirection(DogController.DIRECTION startDirection){
		// Only four rotations deflect each direction; for example, rotation 90 turns RIGHT into UP
		// and DOWN into LEFT. Any other pair falls through, and the direction is returned
		// unchanged.
		if (startDirection == DogController.DIRECTION.RIGHT) {
			if (rotation == 90) {
				return DogController.DIRECTION.UP;
			} else if (rotation == 180) {
				return DogController.DIRECTION.DOWN;
			}
		} else if (startDirection == DogController.DIRECTION.UP) {
			if (rotation == 270) {
				return DogController.DIRECTION.RIGHT;
			} else if (rotation == 180) {
				return DogController.DIRECTION.LEFT;
			}
		} else if (startDirection == DogController.DIRECTION.DOWN) {
			if (rotation == 90) {
				return DogController.DIRECTION.LEFT;
			} else if (rotation == 0) {
				return DogController.DIRECTION.RIGHT;
			}
		} else if (startDirection == DogController.DIRECTION.LEFT) {
			if (rotation == 270) {
				return DogController.DIRECTION.DOWN;
			} else if (rotation == 0) {
				return DogController.DIRECTION.UP;
			}
		}
		return startDirection;
	}
	
	void spread(){
		Level level = transform.parent.gameObject.GetComponent<Level>();
		Level.TILE t = level.getTile (xT+1,yT-1);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		
		t = level.getTile (xT-1,yT+1);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		
		t = level.getTile (xT+1,yT+1);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		
		t = level.getTile (xT-1,yT-1);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		t = level.getTile (xT-1,yT);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		t = level.getTile (xT+1,yT);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		t = level.getTile (xT,yT-1);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
		t = level.getTile (xT,yT+1);
		if (t != null && t.go != null && t.go.GetComponent<JellyTile>()) {
			t.go.GetComponent<JellyTile>().animateBounce();
		}
	}

	public override void onBump(){
		bounceDogTimer =1;
		animateBounce ();
		SoundManager.getInstance().playSound("crossbounce");

	}

	void OnCollisionEnter2D(Collision2D collision){		
		if (collision.gameObject.tag == "cherry bomb") {
			CherryBomb cb = collision.gameObject.GetComponent<CherryBomb>();
			DogController.DIRECTION direction = bounceDirection(cb.moveDirection);
			cb.bounceOnJellyTile(direction);
			animateBounce();
		}		
	}
}
