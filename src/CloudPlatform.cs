/*
 * A cloud tile that the dog can grab. Switching shrinks it with a burst of particles, and
 * disappearing plays a fade, removes its collider and uncovers any spike mine in the same cell.
 * findSpikes pairs clouds with mines per level, onGrab and onSwitch go through the dog's
 * contactClouds list, and FixedUpdate runs the two tick-driven animations.
 */
using UnityEngine;

public class CloudPlatform : Tile
{
	SpriteRenderer sr;
	
	public Sprite[] sprites;
	
	Collider2D collider;
	
	public Sprite[] particleSprites;
	public GameObject[] particles;
	Vector2[] particleSpeeds;
	
	public CloudPlatform()
	{
		
	}
	
	// Use this for initialization
	public void Start () 
	{
		sr = GetComponent<Renderer>() as SpriteRenderer;
		
		collider = GetComponent<Collider2D>();
		
		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].SetActive(false);
		}
		
		// One speed per particle; shrink fills all four and FixedUpdate reads one per particle, so
		// particles must have at most four entries.
		particleSpeeds = new Vector2[4];
	}
	int disappearTimer = 0;
	int shrunkTimer = 0;
	public bool hasShrunk = false;
	
	GameObject spike = null;
	
	void FixedUpdate()
	{
		if(disappearTimer > 0){
			// Ticks 1 to 21 show sprites 1 to 11; the collider turns off at tick 8, and the tick
			// after 21 hides the cloud and enables the hidden spike's collider.
			if(disappearTimer <= 21){
			 	sr.sprite = sprites[disappearTimer/2 + 1];
				
				disappearTimer ++;
				if(disappearTimer == 8){
					collider.enabled = false;
				}
				
			}else if(disappearTimer > 21){
				gameObject.SetActive(false);
				if(spike){
					spike.GetComponent<BoxCollider2D>().enabled = true;
				}
			}
		
		}
		
		if(shrunkTimer > 0){
			
			// For 15 ticks the particles drift with speed decaying by 0.95 per tick and cycle
			// particleSprites 0 to 5; at tick 16 they are hidden.
			if(shrunkTimer <= 15){
				for(int i = 0; i < particles.Length; i++){
					particles[i].transform.Translate(particleSpeeds[i]);
					
					particleSpeeds[i] *= 0.95f;
					
					SpriteRenderer particleSr = particles[i].GetComponent<Renderer>() as SpriteRenderer;
					
					particleSr.sprite = particleSprites[shrunkTimer/3];
				}
			}else if(shrunkTimer == 16){
			
				for(int i = 0; i < particles.Length; i++){
					particles[i].SetActive(false);
				}
			}
		
			shrunkTimer ++;
		}
		
	}
	
	public void disappear(){
		if(disappearTimer == 0){
			disappearTimer = 1;
			// Stops any shrink particle animation when the fade begins.
			shrunkTimer = 0;
		}
	}
	
	public void shrink(){
		if(!hasShrunk){
			hasShrunk = true;
			
			// Once shrunk the cloud can no longer be grabbed; hasShrunk makes repeat calls do
			// nothing.
			properties.grabTile = false;
			
			shrunkTimer = 1;
			
			sr.sprite = sprites[1];
			
			for(int i = 0; i < particles.Length; i++){
				particles[i].SetActive(true);
			}
			
			
			// Sends the four particles left, right, down and up, each with a random sideways
			// drift.
			particleSpeeds[0] = new Vector2(Random.Range(-0.3f,-0.6f),Random.Range(-0.4f,0.4f));
			particleSpeeds[1] = new Vector2(Random.Range(0.3f,0.6f),Random.Range(-0.4f,0.4f));
			particleSpeeds[2] = new Vector2(Random.Range(-0.4f,0.4f),Random.Range(-0.3f,-0.6f));
			particleSpeeds[3] = new Vector2(Random.Range(-0.4f,0.4f),Random.Range(0.3f,0.6f));
		}
	}
	
	public static void findSpikes(int indexLevel)
	{
		for(int i = 0; i < GameController.getLevel(indexLevel).clouds.Count; i++)
		{
			for(int j = 0; j < GameController.getLevel(indexLevel).mines.Count; j++)
			{
				Vector2 mineCell = GameController.getGridTilePosition(GameController.getLevel(indexLevel).mines[j].transform.position.x,GameController.getLevel(indexLevel).mines[j].transform.position.y);
				// A mine counts as under a cloud only when the cloud sits exactly on the mine's
				// grid cell, with y negated for rows; the first match is linked and its collider
				// disabled until the cloud disappears.
				if(GameController.getLevel(indexLevel).clouds[i].transform.position.x == mineCell.x*Tile.TILE_RESOLUTION)
				{
					if(GameController.getLevel(indexLevel).clouds[i].transform.position.y == -mineCell.y*Tile.TILE_RESOLUTION)
					{
						GameController.getLevel(indexLevel).clouds[i].spike = GameController.getLevel(indexLevel).mines[j];
						GameController.getLevel(indexLevel).mines[j].GetComponent<Collider2D>().enabled = false;
						break;
					}
				}
			}
		}
	}
	
	public override void onGrab(bool triggerRetract){
		base.onGrab(triggerRetract);
		
		// Grabbing a cloud makes it the only cloud in contact.
		GameController.instance.dog.contactClouds.Clear();
		GameController.instance.dog.contactClouds.Add(this);
	}
	
	public override void onSwitch(){
		// Every cloud in contact shrinks and is added to shrunkClouds on each switch.
		for(int i = 0; i < GameController.instance.dog.contactClouds.Count; i++){
			GameController.instance.dog.contactClouds[i].shrink();
			GameController.instance.dog.shrunkClouds.Add(GameController.instance.dog.contactClouds[i]);
		}
	}
	
}
