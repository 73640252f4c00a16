/*
 * Moves an entity around a loop of tile-grid waypoints, or back and forth along them, and kills
 * the dog when certain hazard subclasses touch it. FixedUpdate turns the local position into grid
 * coordinates and lets pathTargetControl snap the entity to a reached point and pick the next one
 * through findNextPoint. It then steps the entity toward the current point. Path points must be
 * added before movement starts, and resetPosition returns the entity to its tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityOnPath : MonoBehaviour {

	// serialize
	public enum DIRECTIONS {
		UP,DOWN,LEFT,RIGHT
	}
	public DIRECTIONS direction;
	public int xTile;
	public int yTile;
	public Level level;
	protected List<Vector2> pathPoints = new List<Vector2>();	
	protected int currentPoint = 1;
	protected bool pathOutBound = true;
	protected bool loop = false;
	protected float xPos, yPos;
	public float offsetX = -0.5f;
	public float offsetY = +0.5f;
	public float speed = 1.2f;

	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		setOffset ();
	}

	// called in child class
	public virtual void setOffset () {
		// With the default offsets the entity moves half a tile right and half a tile down.
		transform.position += new Vector3(-offsetX * Tile.TILE_RESOLUTION, -offsetY * Tile.TILE_RESOLUTION, 0);
	}

	public void addPathPoint (Vector2 point)
	{
		pathPoints.Add(point);
		// The path becomes a loop once it has at least two points and its last equals its first.
		if (pathPoints.Count > 1 && pathPoints[pathPoints.Count-1] == pathPoints[0] ) {
			loop = true;
		}
	}

	// called after assignment
	public void assignPos(int xt, int yt){
		xTile = xt;
		yTile = yt;
	}

	public virtual void setSpeed (float sp) {
		speed = sp;
	}

	public static EntityOnPath findEntityForPath (int xt, int yt, Level level) {
		// Returns the first entity whose tile matches, or null.
		for (int i=0 ; i < level.pathEntities.Count ; i ++) {
			if (level.pathEntities[i].xTile == xt && level.pathEntities[i].yTile == yt) {
				return level.pathEntities[i];
			}
		}
		return null;
	}

	public virtual void FixedUpdate(){
		if (pathPoints.Count==0) {
			return;
		}
		// Worked example: tile (2,3) starts at (2T,-3T), setOffset gives (2.5T,-3.5T), then xPos =
		// 2.5-0.5 = 2 and yPos = -(-3.5+0.5) = 3.
		xPos = transform.localPosition.x / Tile.TILE_RESOLUTION + offsetX;
		yPos = -(transform.localPosition.y / Tile.TILE_RESOLUTION + offsetY);
		
		pathTargetControl();
		
		// The axes move independently by speed units per tick, so the entity moves diagonally
		// while both are off; the tolerance is 0.05 tile, and a vertical step overrides the
		// horizontal direction.
		if (Mathf.Abs(pathPoints[currentPoint].x - xPos) >= 0.05f){
			if (pathPoints[currentPoint].x < xPos){
				transform.position += new Vector3 (-speed, 0, 0);
				direction = DIRECTIONS.LEFT;
			}
			else if (pathPoints[currentPoint].x > xPos){
				transform.position += new Vector3 (speed, 0, 0);
				direction = DIRECTIONS.RIGHT;
			}
		}
		
		if (Mathf.Abs(pathPoints[currentPoint].y - yPos) >= 0.05f){
			if (pathPoints[currentPoint].y < yPos){
				transform.position += new Vector3 (0, speed, 0);
				direction = DIRECTIONS.UP;
			}
			else if (pathPoints[currentPoint].y > yPos){
				transform.position += new Vector3 (0, -speed, 0);
				direction = DIRECTIONS.DOWN;
			}
		}
		// collision detection
		if (this is Spinner || this is DiceBlade || this is Jaws || this is RollingPin || this is Sparkler) {
			float radiusCollision = Tile.TILE_RESOLUTION * 0.55f;
			if (this is Spinner) {
				radiusCollision = Tile.TILE_RESOLUTION * 0.55f;
			}
			else if (this is DiceBlade) {
				radiusCollision = Tile.TILE_RESOLUTION * 0.9f;
			}
			else if (this is Jaws) {
				radiusCollision = Tile.TILE_RESOLUTION * 0.5f;
			}
			else if (this is RollingPin) {
				radiusCollision = Tile.TILE_RESOLUTION * 0.45f;
			}
			else if (this is Sparkler) {
				radiusCollision = Tile.TILE_RESOLUTION * 0.55f;
			}
			DogController dog = GameController.instance.dog;
			if (dog) {
				Vector2 center = new Vector2(transform.position.x, transform.position.y);
				Vector2 hitPoint = Vector2.zero;
				for (int i=0 ; i<dog.bodyParts.Count ; i++)
				{		
					if (dog.bodyParts[i].collisionWithCircle(center, radiusCollision, ref hitPoint))
					{
						dog.die(hitPoint);
					}
				}
			}
		}
	}
	
	public void pathTargetControl ()
	{
		if (pathPoints.Count > 0) {
			// This runs before the movement step, so on arrival the entity snaps exactly onto the
			// point and heads for the next one in the same tick.
			if (Mathf.Abs(xPos - pathPoints[currentPoint].x) < 0.05f) {
				if (Mathf.Abs(yPos - pathPoints[currentPoint].y) < 0.05f) {
					xPos = transform.localPosition.x / Tile.TILE_RESOLUTION + offsetX;
					yPos = -(transform.localPosition.y / Tile.TILE_RESOLUTION + offsetY);
					
					Vector3 newPos = new Vector3(pathPoints[currentPoint].x * Tile.TILE_RESOLUTION, -pathPoints[currentPoint].y * Tile.TILE_RESOLUTION, transform.localPosition.z) + 
						new Vector3(-offsetX * Tile.TILE_RESOLUTION, -offsetY * Tile.TILE_RESOLUTION, 0);
					transform.localPosition = newPos;
					
					findNextPoint();
				}
			}
		}
	}
	
	public void findNextPoint ()
	{
		// With four points and no loop, the targets run 1, 2, 3, then 2, 1, 0, then back to 1; a
		// loop restarts at 1 because point 0 equals the last point.
		if (pathOutBound) {
			currentPoint ++;
			if (currentPoint >= pathPoints.Count) {
				if (loop) {
					currentPoint = 1;
				} else {
					pathOutBound = false;
					currentPoint -= 2;
				}
			}
		} else {
			currentPoint --;
			if (currentPoint < 0) {
				if (loop) {
					currentPoint = pathPoints.Count - 2;
				} else {
					pathOutBound = true;
					currentPoint = 1;
				}
			}
		}
	}
	
	public void switchDirection ()
	{
		// An entity heading out toward point 2 turns around and heads toward point 1.
		pathOutBound = !pathOutBound;
		findNextPoint();
	}

	public void resetPosition () {
		// Restores the tile origin at z 8 and restarts outbound toward point 1.
		transform.localPosition = new Vector3(xTile * Tile.TILE_RESOLUTION, -yTile * Tile.TILE_RESOLUTION, 8);
		setOffset ();
		currentPoint = 1;
		pathOutBound = true;
	}
}
