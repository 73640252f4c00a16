/*
 * Animated border pieces around cream tiles, one per cell of the level's edibleTileMap; create
 * places or reuses them, and borders of poisoned tiles can grow spikes that kill the dog.
 */
using UnityEngine;

public class CreamBorderTile : MonoBehaviour 
{
	public Sprite[] bump1Sprites, bump2Sprites, corner1Sprites, corner2Sprites,   wallSprites, bite1Sprites, bite2Sprites;
	public Sprite[] bump1SpikeSprites, bump2SpikeSprites, wallSpikeSprites;
	Sprite[] currentAnimSprites;
	
	SpriteRenderer sr;
	
	CreamTile creamTile;
	
	int type;
	
	int xET;
	int yET;
	
	int animTimer = 0;
	int spikeTimer = 0;
	// Use this for initialization
	void Awake () {
		
		sr = GetComponent<SpriteRenderer>();
		
		// At Awake the cell is still (0, 0), so this picks bump1; create sets the real cell and
		// calls setAnimation again.
		setAnimation(4);
	}
	
	public void init(int xT, int yT){
		xET = xT;
		yET = yT;
	}
	
	public void setAnimation(int _type){
		type = _type;
		
		if(type == 1){
			int r = Random.Range(0,2);
			if(r == 0){
				currentAnimSprites = bite1Sprites;
			}else{
				currentAnimSprites = bite2Sprites;
			}
		}else if(type == 2){
			int r = Random.Range(0,2);
			if(r == 0){
				currentAnimSprites = corner1Sprites;
			}else{
				currentAnimSprites = corner2Sprites;
			}
		}else if(type == 3){
			currentAnimSprites = wallSprites;
		}else if(type == 4){
			
			// Checkerboard: bump1 when x plus y is even, bump2 when odd; for x 3, y 1 the odd x is
			// flipped by the odd row and gives bump1. Types outside 1 to 4 keep the previous
			// sprites.
			int r = xET % 2;
			if(yET % 2 == 1){
				if(r == 0){
					r = 1;
				}else{
					r = 0;
				}
			}
			
			if(r % 2 == 0){
				currentAnimSprites = bump1Sprites;
			}else{
				currentAnimSprites = bump2Sprites;
			}
		}
		
		sr.sprite = currentAnimSprites[0];
	}
	
	public static void create(CreamTile cr, int xT, int yT, int type, int rotation, Level level){
		
		// An existing border wins over wall and bump types, and over corners only when it is a
		// type 1 edge; other types replace it.
		if(level.edibleTileMap[xT,yT] != null){
			if(type == 3 || type == 4){
				return;
			}else if(type == 2){
				if(level.edibleTileMap[xT,yT].borderType == 1){//Border type 1 edges take priority
					return;
				}
			}
		}
		
		
		if(level.edibleTileMap[xT,yT] == null){
			GameObject borderTile = GameObject.Instantiate(GameController.instance.getPrefab("cream tile border")) as GameObject;
			borderTile.transform.parent = level.transform;
			borderTile.GetComponent<CreamBorderTile>().init(xT, yT);
			// The cream tile is recorded only when the border is first made, so a reused border
			// keeps its first owner.
			borderTile.GetComponent<CreamBorderTile>().creamTile = cr;
			level.edibleTileMap[xT,yT] = new Level.EDIBLE_TILE();
			level.edibleTileMap[xT,yT].xT = xT;
			level.edibleTileMap[xT,yT].yT = yT;
			level.edibleTileMap[xT,yT].borderType = type;
			level.edibleTileMap[xT,yT].go = borderTile;
		}
		
		// Cell centre in level space, e.g. cell (2, 3) gives (25, -35).
		level.edibleTileMap[xT,yT].go.transform.localPosition = new Vector3(xT*10 + 5, -yT*10 - 5, 12);
		SpriteRenderer s = level.edibleTileMap[xT,yT].go.GetComponent<SpriteRenderer>();
		level.edibleTileMap[xT,yT].borderType = type;
		level.edibleTileMap[xT,yT].go.GetComponent<CreamBorderTile>().setAnimation(type);
		
		if(cr.isPoisoned){
			// Sets the colour on the shared tint material, which changes every renderer using it.
			s.sharedMaterial = GameController.instance.customTintMaterial;
			 s.sharedMaterial.SetColor("_Color", cr.currentColor);

		}
			
		level.edibleTileMap[xT,yT].go.transform.Rotate(new Vector3(0,0,rotation));
		// Rotation is absolute: this assignment replaces the result of the Rotate call.
		Quaternion rot = Quaternion.Euler(new Vector3(0,0,rotation));
		level.edibleTileMap[xT,yT].go.transform.rotation = rot;
		
	}
	
	void FixedUpdate () {
		
		if(spikeTimer > 0){
			
			// While spiking, bump and wall borders cycle spike frames every two ticks, bite and
			// corner borders hold their sprite, and the dog is checked each tick.
			if(type == 4 && currentAnimSprites == bump1Sprites){
				sr.sprite = 
				    bump1SpikeSprites[(spikeTimer/2)%bump1SpikeSprites.Length];
			}
			if(type == 4 && currentAnimSprites == bump2Sprites){
				sr.sprite = 
				    bump2SpikeSprites[(spikeTimer/2)%bump2SpikeSprites.Length];
			}
			if(type == 3){
				sr.sprite = 
				    wallSpikeSprites[(spikeTimer/2)%wallSpikeSprites.Length];
			}
			
			
			collisionDog();
		}else{
			sr.sprite = 
				currentAnimSprites[(animTimer/4)%currentAnimSprites.Length];
		}
		animTimer ++;
		
		if(spikeTimer > 0){
			
			spikeTimer ++;
			// Spikes last 39 ticks; resetting animTimer restarts the idle loop at frame 0.
			if(spikeTimer/2 == 20){
				spikeTimer = 0;
				animTimer = 0;
			}
			
		}
	}
	
	public void triggerSpikes(){
		if(!creamTile.isPoisoned){
			return;
		}
		if(spikeTimer == 0){
			spikeTimer = 1;
		}
	}
	
	void collisionDog(){
		DogController dog = GameController.instance.dog;
		
		//Check collision against head and body parts
		
		for(int i = 0; i < dog.bodyParts.Count; i ++){
				
			Vector2 colPos = new Vector2();
			// Any body part within radius 8 of the border kills the dog.
			if(dog.bodyParts[i].collisionWithCircle(transform.position, 8, ref colPos)){
				dog.die(colPos,false);
			}
		}
	}
}
