/*
 * Moves sliding doors made of a column or row of door tiles. assignPos registers each tile in the
 * level grid. Once the level stops building, the head tile of each run links the tiles after it
 * plus a new tip sprite into doorTiles, disables their scripts and joins level.doors. open and
 * close start counters that FixedUpdate follows, moving the whole set 3 units per tick. While it
 * closes, the door kills the dog on contact. DoorButton reaches doors through openAllDoors and
 * closeAllDoors, which act only on linked heads of one colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class Door : Tile {

	public Sprite tipSprite;
	public Sprite[] sprites;

	private Level level;
	private int openTimer = 0;
	private int closeTimer = 0;
	private int rotation;
	private bool levelIsBuilding = true;
	public DoorButton.COLOUR colour;
	public bool isKeyDoor;
	private bool isLinked=false;

	public List<GameObject> doorTiles = new List<GameObject>();

	void Start () {
	}

	// used instead of Start, because,
	// as it requires to do an assignment of pos, this method MUST be called after 
	// every door tile have setPosition called. as Start() method is performed in a random order
	// for all object in a scene, we cannot rely on the call order.
	public void assignPos (Level l, int xt, int yt) {
		level = l;
		xT = xt;
		yT = yt;
		// The angle is reduced to 0 to 359; at 90 the tile registers one row up and at 270 one
		// column left.
		rotation = (int)Mathf.Round(transform.eulerAngles.z) % 360;
		if (rotation == 90) {
			yT --;
		}
		else if (rotation == 270) {
			xT --;
		}
		level.setTile(xT, yT, false, false, false, gameObject, "door");
	}

	void FixedUpdate () 
	{
		// Linking waits until the level has finished building, because the neighbouring door tiles
		// must already be registered in the grid. Only the head tile links: a piece with a door tile
		// above it (or to its left at 90) is linked by that head, whichever runs first.
		if (level.building == false && levelIsBuilding) {
			levelIsBuilding = false;
			Level.TILE before = rotation == 0 ? level.getTile(xT, yT - 1) : (rotation == 90 ? level.getTile(xT - 1, yT) : null);
			Door head = (before == null || before.go == null) ? null : before.go.GetComponent<Door>();
			if (head == null || head.rotation != rotation) {
				linkOtherTileDoors();
			}
		}

		// Freezing stops movement only after the linking step above has had its chance to run.
		if (GameController.instance.frozen == true) {
			return;
		}
		if (openTimer > 0) {
			// Height counts the linked tiles plus the tip; a head with two linked tiles gives 3,
			// so the door rises 3 tiles above its rest y of -yT*TILE_RESOLUTION.
			float height = (doorTiles.Count) * TILE_RESOLUTION;
			if (rotation == 0) {
				if (transform.localPosition.y < -yT * TILE_RESOLUTION + height) {
					transform.position += new Vector3(0, 3, 0);
					for (int i=0 ; i<doorTiles.Count ; i ++) {
						doorTiles[i].transform.position += new Vector3(0, 3, 0);
					}
					// On about one tick in three, a particle tinted by the door colour spawns at
					// the bottom centre of the slot, with a random velocity of up to 5 tiles per
					// second sideways and upward.
					if (Random.Range(0,3)==0) {
						int index = Random.Range(0,2);
						// to avoid a weird case, we still need to spawn particle on the x layer of the level
						GameObject p = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().globuleParticles, index, 
                            level.transform.position + new Vector3(xT * TILE_RESOLUTION + (TILE_RESOLUTION / 2), -yT * TILE_RESOLUTION - 8, 0), transform.parent);
						if (p!=null) {
							p.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-TILE_RESOLUTION * 5 , TILE_RESOLUTION * 5), Random.Range(0 , TILE_RESOLUTION * 5));
							Color c = new Color();
							if (colour==DoorButton.COLOUR.BLUE) {
								c = new Color(32f / 255f, 126f / 255f, 189f / 255f);
							}
							else if (colour==DoorButton.COLOUR.GREEN) {
								c = new Color(6f / 255f, 179f / 255f, 0f / 255f);
							}
							else if (colour==DoorButton.COLOUR.PINK) {
								c = new Color(255f / 255f, 94f / 255f, 255f / 255f);
							}
							else if (colour==DoorButton.COLOUR.YELLOW) {
								c = new Color(255f / 255f, 185f / 255f, 0f / 255f);
							}
							p.GetComponent<AnimatedParticle>().reset(c, 0.86f);
							(p.GetComponent<SpriteRenderer>() as Renderer).sortingLayerName = "pipes"; // between tiles
						}
					}
					// The screen shakes only on the first tick of opening.
					if (openTimer==1) {
						GameController.instance.screenShake(TILE_RESOLUTION/8f,TILE_RESOLUTION/8f);
					}
				}
				else {
					// When fully open, it returns without advancing openTimer, so the check
					// repeats each tick; the close block it skips is idle because open cleared
					// closeTimer.
					return;
				}
			}
			if (rotation == 90) {
				// At 90 the door slides left by the same height, with no particles or shake; the
				// other angles have no movement branch.
				if (transform.localPosition.x > xT * TILE_RESOLUTION - height) {
					transform.position += new Vector3(-3, 0, 0);
					for (int i=0 ; i<doorTiles.Count ; i ++) {
						doorTiles[i].transform.position += new Vector3(-3, 0, 0);
					}
				}
				else {
					return;
				}
			}
			openTimer ++;
		}
		if (closeTimer > 0) {
			if (rotation == 0) {
				// Closing steps back 3 units per tick until the rest position; while it moves, any
				// dog body part inside the door's rectangle kills the dog, and arrival clears
				// closeTimer.
				if (transform.localPosition.y > -yT * TILE_RESOLUTION) {
					transform.localPosition += new Vector3(0, -3, 0);
					for (int i=0 ; i<doorTiles.Count ; i ++) {
						doorTiles[i].transform.localPosition += new Vector3(0, -3, 0);
					}
					// check for collision
					Vector2 hitPoint = Vector2.zero;
					DogController d = GameController.instance.dog;
					Rect r = new Rect(transform.position.x, transform.position.y, TILE_RESOLUTION, doorTiles.Count * TILE_RESOLUTION);
					for (int i=0 ; i<d.bodyParts.Count ; i++)
					{		
						if (d.bodyParts[i].collisionWithRectangle(r, ref hitPoint))
						{
							d.die(hitPoint);
						}
					}
				}
				else {
					closeTimer = 0;
					return;
				}
			}
			if (rotation == 90) {
				if (transform.localPosition.x < xT * TILE_RESOLUTION) {
					transform.localPosition += new Vector3(3, 0, 0);
					for (int i=0 ; i<doorTiles.Count ; i ++) {
						doorTiles[i].transform.localPosition += new Vector3(3, 0, 0);
					}
					// check for collision
					Vector2 hitPoint = Vector2.zero;
					DogController d = GameController.instance.dog;
					// At 90 the rectangle lies along x, doorTiles.Count tiles wide and raised one
					// tile.
					Rect r = new Rect(transform.position.x, transform.position.y + TILE_RESOLUTION, doorTiles.Count * TILE_RESOLUTION, TILE_RESOLUTION);
					for (int i=0 ; i<d.bodyParts.Count ; i++)
					{		
						if (d.bodyParts[i].collisionWithRectangle(r, ref hitPoint))
						{
							d.die(hitPoint);
						}
					}
				}
				else {
					closeTimer = 0;
					return;
				}
			}
			closeTimer ++;
		}
	}

	public void open () {
		// Calls before assignPos are ignored; each call clears the other timer, so a door that is
		// moving turns back from where it stands.
		if (level == null) {
			return;
		}
		if (openTimer == 0) {
			openTimer = 1;
			closeTimer = 0;
			// start sound
			SoundManager.getInstance().playSound("door_open", 0.8f, false);
		}
	}

	public void close () {
		if (level == null) {
			return;
		}
		if (closeTimer == 0) {
			closeTimer = 1;
			openTimer = 0;
		}
	}

	// open all doors of the level (can be useful for something more complicated that "walk there to stop there)
	public static void openAllDoors (DoorButton.COLOUR colour, bool withButton=true) {
		// Only heads added to level.doors by linkOtherTileDoors are visited; key doors are skipped
		// unless withButton is false, while closeAllDoors skips them in every case.
		for (int i=0 ; i <GameController.getCurrentLevel().doors.Count ; i++) {
			if (withButton && GameController.getCurrentLevel().doors[i].isKeyDoor) {
				continue;
			}
			if (colour==GameController.getCurrentLevel().doors[i].colour) {
				GameController.getCurrentLevel().doors[i].open();
			}
		}
	}

	public static void closeAllDoors (DoorButton.COLOUR colour) {
		for (int i=0 ; i <GameController.getCurrentLevel().doors.Count ; i++) {
			if (GameController.getCurrentLevel().doors[i].isKeyDoor) {
				continue;
			}
			if (colour==GameController.getCurrentLevel().doors[i].colour) {
				GameController.getCurrentLevel().doors[i].close();
			}
		}
	}

	public void linkOtherTileDoors () {
		if (isLinked) {
			return;
		}
		int nbLoop = 0;
		if (rotation==0) {
			// The loop walks down (0) or right (90) over consecutive Door tiles, at most 100; each
			// found tile is disabled and marked linked, so only the head moves it.
			for (int i= yT + 1 ; nbLoop < 100 && level.getTile(xT, i)!= null && level.getTile(xT, i).go!= null && level.getTile(xT, i).go.GetComponent<Door>() != null ; nbLoop ++ , i ++) {
				doorTiles.Add(level.getTile(xT, i).go);
				(level.getTile(xT, i).go.GetComponent<Door>() as MonoBehaviour).enabled = false;
				level.getTile(xT, i).go.GetComponent<Door>().isLinked = true;
			}
		}
		else if (rotation==90) {
			for (int i= xT + 1 ; nbLoop < 100 && level.getTile(i, yT)!= null && level.getTile(i, yT).go!= null && level.getTile(i, yT).go.GetComponent<Door>() != null ; nbLoop ++ , i ++) {
				doorTiles.Add(level.getTile(i, yT).go);
				(level.getTile(i, yT).go.GetComponent<Door>() as MonoBehaviour).enabled = false;
				level.getTile(i, yT).go.GetComponent<Door>().isLinked = true;
			}
		}
		isLinked = true;
		// The tip goes nbLoop+1 tiles past the head, so two linked tiles put it 3 tiles away; it
		// is parented to the level and added to doorTiles so it moves with the door.
		GameObject tip = new GameObject();
		tip.AddComponent<SpriteRenderer>();
		tip.GetComponent<SpriteRenderer>().sprite = tipSprite;
		tip.transform.parent = level.transform;
		Quaternion tipRotation = Quaternion.Euler(new Vector3(0, 0, rotation));
		tip.transform.rotation = tipRotation;
		if (rotation==0){
			tip.transform.position = new Vector3(transform.position.x, transform.position.y - (nbLoop+1) * TILE_RESOLUTION, transform.position.z);
		}
		else if (rotation==90){
			tip.transform.position = new Vector3(transform.position.x + (nbLoop+1) * TILE_RESOLUTION, transform.position.y, transform.position.z);
		}
		doorTiles.Add(tip);
		level.doors.Add(this);
	}
}
