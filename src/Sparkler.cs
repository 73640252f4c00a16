/*
 * Moves a sparkle along a straight run of "sparkler stick" tiles and recolours those tiles as it
 * passes. Start finds the level, then buildPath reads the rotation of the tile under the sparkler
 * to pick a direction, scans the stick both ways along that axis, and stores the two end points as
 * the path for the base class to follow. Each fixed tick then advances along that path, steps the
 * animation, sometimes spawns a sparkle particle nearby, and pushes each stick tile's distance
 * from the sparkler into that tile's material.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sparkler : EntityOnPath {
	public Sprite[] sprites;
	private enum ORIENTATION {UP, DOWN, LEFT, RIGHT}
	private ORIENTATION orientation;
	private SpriteRenderer sr;
	private int timer = 0;
	public List<GameObject> stickTiles = new List<GameObject>();

	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		sr = GetComponent<SpriteRenderer>();
		buildPath();
	}
	
	private void buildPath(){
		Vector2 stickOffset= Vector2.zero;
		GameObject currentTile = level.getTile(xTile, yTile).go;
		// Rotation is matched within one degree: 90 gives UP, 270 DOWN, 0 RIGHT and 180 LEFT, each
		// with a half-tile path offset across the stick; if none matches, orientation keeps its
		// default UP and the offset stays zero.
		if(Mathf.Abs(currentTile.transform.rotation.eulerAngles.z - 90) < 1) {
			stickOffset.y = -.5f;
			orientation = ORIENTATION.UP;
		}else if (Mathf.Abs(currentTile.transform.rotation.eulerAngles.z - 270) < 1) {
			stickOffset.y = .5f;
			orientation = ORIENTATION.DOWN;
		}else if (Mathf.Abs(currentTile.transform.rotation.eulerAngles.z) < 1) {
			stickOffset.x = .5f;
			orientation = ORIENTATION.RIGHT;
		}else if (Mathf.Abs(currentTile.transform.rotation.eulerAngles.z - 180) < 1) {
			stickOffset.x = -.5f;
			orientation = ORIENTATION.LEFT;
		}
		//SET GAMEOBJECT START POINT
		this.transform.position += new Vector3(10,-10,0);
		
		List<Vector2> pathPointsToBuild = new List<Vector2>();
		if(orientation == ORIENTATION.UP || orientation == ORIENTATION.DOWN) {
			int row = yTile;
			int safety = 0;
			int max = 0, min = 10000;
			Level.TILE t = level.getTile(xTile,row);
			//UPWARD
			while(safety < 100 && t != null && t.flag == "sparkler stick"){
				stickTiles.Add(level.getTile(xTile,row).go);
				if(row > max) max = row;
				if(row < min) min = row;
				row++;
				t = level.getTile(xTile,row);
			}
			//DOWNWARD
			row = yTile-1;
			safety = 0;
			t = level.getTile(xTile,row);
			while(safety < 100 && t != null && t.flag == "sparkler stick"){
				stickTiles.Add(level.getTile(xTile,row).go);
				if(row > max) max = row;
				if(row < min) min = row;
				row--;
				t = level.getTile(xTile,row);
			}
			// The end points are tile centres plus the offset, and their order sets which end the
			// path starts from; for example xTile 3 with sticks on rows 5 to 7 facing UP gives
			// (3.5, 5) then (3.5, 7).
			if(orientation == ORIENTATION.UP) {
				pathPointsToBuild.Add(new Vector2(xTile + .5f + stickOffset.x, min + .5f + stickOffset.y));
				pathPointsToBuild.Add(new Vector2(xTile + .5f + stickOffset.x, max + .5f + stickOffset.y));
			}else {
				pathPointsToBuild.Add(new Vector2(xTile + .5f + stickOffset.x, max + .5f + stickOffset.y));
				pathPointsToBuild.Add(new Vector2(xTile + .5f + stickOffset.x, min + .5f + stickOffset.y));
			}
		}else if (orientation == ORIENTATION.LEFT || orientation == ORIENTATION.RIGHT) {
			int column = xTile;
			int safety = 0;
			int max = 0, min = 10000;
			Level.TILE t = level.getTile(column,yTile);
			//RIGHT
			while(safety < 100 && t != null && t.flag == "sparkler stick"){
				stickTiles.Add(level.getTile(column,yTile).go);
				if(column > max) max = column;
				if(column < min) min = column;
				column++;
				t = level.getTile(column,yTile);
			}
			//LEFT
			column = xTile-1;
			safety = 0;
			t = level.getTile(column, yTile);
			while(safety < 100 && t != null && t.flag == "sparkler stick"){
				stickTiles.Add(level.getTile(column,yTile).go);
				if(column > max) max = column;
				if(column < min) min = column;
				column--;
				t = level.getTile(column, yTile);
			}
			if(orientation == ORIENTATION.RIGHT) {
				pathPointsToBuild.Add(new Vector2(max + .5f + stickOffset.x, yTile + .5f + stickOffset.y));
				pathPointsToBuild.Add(new Vector2(min + .5f + stickOffset.x, yTile + .5f + stickOffset.y));
			}else {
				pathPointsToBuild.Add(new Vector2(min + .5f + stickOffset.x, yTile + .5f + stickOffset.y));
				pathPointsToBuild.Add(new Vector2(max + .5f + stickOffset.x, yTile + .5f + stickOffset.y));
			}
		}
		pathPoints = pathPointsToBuild;
		currentPoint = 0;
		pathOutBound = false;
	}
	
	public override void FixedUpdate ()
	{
		// While the game is frozen nothing moves, animates or spawns.
		if(GameController.instance.frozen) return;
		base.FixedUpdate ();
		timer++;
		sr.sprite = sprites[(timer/1)%sprites.Length];
		// Range with int bounds excludes the top value, so a sparkle spawns on about one tick in
		// 18, using frame set 0 or 1.
		if(UnityEngine.Random.Range(0,18) == 0) {
			int sparkleIndex = UnityEngine.Random.Range(0,2);
			float angle = UnityEngine.Random.Range(0f,360f);
			float offset = UnityEngine.Random.Range(10f,18f);
			// The particle sits 10 to 18 units from the sparkler at the chosen angle, using -sin
			// and cos so 0 degrees is straight up and 90 is to the left; z of -.5 puts it in
			// front, and it is turned to the same angle.
			GameObject particle = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().sparkleParticles, sparkleIndex, transform.position + new Vector3(-Mathf.Sin(angle * Mathf.PI/180) * offset, Mathf.Cos(angle * Mathf.PI/180) * offset, -.5f), transform);
			if(particle != null){
				particle.GetComponent<AnimatedParticle>().reset();
				particle.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
			}	
		}
		updateStickColor();
	}
	
	private void updateStickColor() {
		for(int i = 0; i < stickTiles.Count; i++) {
			float posX = 1000;
			if(orientation == ORIENTATION.UP) {
				// posX is the distance in tiles from the stick tile to the sparkler along its
				// axis, negated for DOWN and LEFT; facing UP, a sparkler at y 100 and a tile at y
				// 60 give (100 - 60) / 20 = 2.
				posX = (transform.position.y - stickTiles[i].transform.position.y) / Tile.TILE_RESOLUTION;
			}else if(orientation == ORIENTATION.DOWN) {
				posX = -(transform.position.y - stickTiles[i].transform.position.y) / Tile.TILE_RESOLUTION;
			}else if(orientation == ORIENTATION.RIGHT) {
				posX = (transform.position.x - stickTiles[i].transform.position.x) / Tile.TILE_RESOLUTION;
			}else if(orientation == ORIENTATION.LEFT) {
				posX = -(transform.position.x - stickTiles[i].transform.position.x) / Tile.TILE_RESOLUTION;
			}
			stickTiles[i].GetComponent<SpriteRenderer>().material.SetFloat("_PosX", posX);
		}
	}
}
