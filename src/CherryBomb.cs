/*
 * A cherry bomb tile that spins into place, lights its own fuse, can be shoved by the dog's
 * extending tail or launched by a jelly tile, and then explodes. Its behaviour runs from
 * FixedUpdate on tick counters. timer drives the spawn spin and lights the fuse, and triggerTimer
 * walks the ignition spark along the wick. warningTimer flashes the bomb, and explodeTimer plays
 * the blast, applies damage through checkExplosionRange, then resets the linked cupcake and
 * destroys the bomb.
 */
using UnityEngine;

public class CherryBomb : Tile
{
	public Transform top, bottom, left, right;

	public GameObject bomb;
	public Sprite[] sprites, flashSprites;
	
	public GameObject wick;
	public Sprite[] wickSprites;

	public GameObject ignition;
	public Sprite[] ignitionSprites;
	/// <summary>
	/// Ticks per fuse frame; init lowers it from 18 to 8, so the warning starts at triggerTimer
	/// 26*18 = 468 normally, or at 208 in fast mode.
	/// </summary>
	private int IGNITION_FRAME_DIVIDER = 18;
	private int ignitionFrame;
	
	public GameObject explosion;
	public Sprite[] explosionSprites;
	
	public GameObject glow;
	public Sprite[] glowSprites;

	public LayerMask collisionMask;

	public Sprite[] rotateSprites;

	public Cupcake cupcake;

	public float movingSpeed;
	/// <summary>
	/// Counts 1 to 5 after a jelly bounce and blocks tail pushes during those ticks; 0 means idle.
	/// </summary>
	int bounceOnJellyTimer = 0;
	
	public DogController.DIRECTION moveDirection;

	private int timer = 0;

	private int triggerTimer = 0;

	private int warningTimer = 0;

	private int explodeTimer = 0;

	private Vector3 lastPosition;
	/// <summary>
	/// Set by bounceOnJellyTile to stop the per-tick speed decay; any collision clears it.
	/// </summary>
	private bool fastMode;


	public Level level;
	// Use this for initialization
	public override void Start () 
	{
		wick.GetComponent<SpriteRenderer>().enabled = false;
		ignition.GetComponent<SpriteRenderer>().enabled = false;
		
		explosion.SetActive(false);
	}
	
	public void init(Level l, bool fast)
	{
		level = l;
		
		if(fast){
			IGNITION_FRAME_DIVIDER = 8;
		}
	}
	
	void FixedUpdate()
	{
		// For timer 0 to 20 the spawn spin shows rotateSprites 0 to 6, so that array needs seven
		// entries; at timer 21 the fuse lights itself once.
		if(timer/3 <= 6){
			bomb.GetComponent<SpriteRenderer>().sprite = rotateSprites[timer/3];
			
			wick.GetComponent<SpriteRenderer>().enabled = false;
			ignition.GetComponent<SpriteRenderer>().enabled = false;
		}else if(triggerTimer == 0 && explodeTimer == 0){
			bomb.GetComponent<SpriteRenderer>().sprite = flashSprites[1];
			
			wick.GetComponent<SpriteRenderer>().enabled = true;
			ignition.GetComponent<SpriteRenderer>().enabled = true;
			triggerTimer = 1;
			
		}
		
		timer ++;
		
		lastPosition = this.transform.position;
		
		DogController dog = GameController.instance.dog;
		Vector2 vectorHead = new Vector2();
		vectorHead.x = dog.getHeadPosition().x - transform.position.x;
		vectorHead.y = dog.getHeadPosition().y - transform.position.y;
		
		Vector2 vectorTail = new Vector2();
		vectorTail.x = dog.bodyParts[dog.bodyParts.Count-1].getEndPosition(11.0f).x - transform.position.x;
		vectorTail.y = dog.bodyParts[dog.bodyParts.Count-1].getEndPosition(11.0f).y - transform.position.y;
		
		// 484 and 196 are the squared radii 22 and 14: the head and the tail end must both be near
		// the bomb, and pushes are ignored for the first 30 ticks.
		if(timer > 30 && vectorHead.SqrMagnitude() < 484 && vectorTail.SqrMagnitude() < 196 && bounceOnJellyTimer == 0 && dog.state == DogController.STATE.EXTENDING){
			
			if(canBePushed(dog.bodyParts[dog.bodyParts.Count-1].direction)){
				moveDirection = dog.bodyParts[dog.bodyParts.Count-1].direction;
				movingSpeed = dog.currentSpeed;
			}else{
				// A blocked push zeroes the speed, stopping any slide in progress.
				movingSpeed = 0;
			}
			
			
		}else{
			if(triggerTimer > 0){
				// Bobs the bomb vertically by at most one unit while the fuse burns and no push is
				// happening.
				bomb.transform.localPosition = new Vector3(0, Mathf.Cos(triggerTimer/7.0f), 0);
				
			}
		}
		
		
		
		if(triggerTimer > 0){
			ignition.GetComponent<SpriteRenderer>().sprite = ignitionSprites[triggerTimer%6];
			int previousIgnitionFrame = ignitionFrame;
			
			// Example: with the divider 18, triggerTimer 180 gives frame 10; wickSprites needs 22
			// entries for frames 0 to 21.
			ignitionFrame = triggerTimer/IGNITION_FRAME_DIVIDER;
			
			if(ignitionFrame <= 21){
				wick.GetComponent<SpriteRenderer>().sprite = wickSprites[ignitionFrame];
			}
					
			triggerTimer ++;
			
			// The spark moves one unit only on the tick the frame changes: frames 1 to 9 step
			// along world x, 10 to 18 along local y, the rest along local x, stopping after frame
			// 25.
			if(ignitionFrame <= 25 && ignitionFrame != previousIgnitionFrame){
				
				if(ignitionFrame >= 1 && ignitionFrame <= 9){
					ignition.transform.position += new Vector3(1,0,0);
					
				}else if(ignitionFrame >= 9 && ignitionFrame <= 18){
					ignition.transform.localPosition += new Vector3(0,1,0);
					
				}else{
					ignition.transform.localPosition += new Vector3(1,0,0);
				}
			}
			
			
			// Frame 26 starts the warning; it runs 79 ticks, by which time frame 26 has passed, so
			// it starts once.
			if(warningTimer == 0 && ignitionFrame == 26){
				warningTimer ++;
				
			}
			
			if(warningTimer > 0){
				// Alternates flashSprites 0 and 1 every five ticks.
				bomb.GetComponent<SpriteRenderer>().sprite = flashSprites[(warningTimer/5)%2];
				
				warningTimer ++;
				
				if(warningTimer == 80){
					warningTimer = 0;
					
					explode();
				}
			}
			
			glow.GetComponent<SpriteRenderer>().sprite = glowSprites[(triggerTimer/3)%3];
			
		}
		
		if(explodeTimer > 0){
			// Frames advance every two ticks; at explodeTimer 2*length the bomb is destroyed, so
			// the damage at 54 only happens when explosionSprites has at least 27 entries.
			explosion.GetComponent<SpriteRenderer>().sprite = explosionSprites[explodeTimer/2];
			
			explodeTimer ++;
			
			// Hides the bomb body and fuse partway through the blast while the explosion sprite
			// keeps playing.
			if(explodeTimer == 35){
				bomb.GetComponent<SpriteRenderer>().enabled = false;
				
				glow.GetComponent<SpriteRenderer>().enabled = false;
		
				wick.GetComponent<SpriteRenderer>().enabled = false;
		
				ignition.GetComponent<SpriteRenderer>().enabled = false;
			}
			
			if(explodeTimer == 54){
				checkExplosionRange();

				/* Screen shake */
				if(transform.parent.GetComponent<Level>() == GameController.getCurrentLevel()){
					GameController.instance.screenShake(6,6);
				}
				
				// Particles
				int totalPar = 22;
				for(int i =0; i < totalPar;i++)
				{
					// Picks one of two particle variants at random; a null result is skipped.
					int par = UnityEngine.Random.Range(0,2);
					GameObject p = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().globuleParticles,par,transform.position,transform.parent);
					if(p!=null)
					{
						p.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-120f,120f),Random.Range(-120f,220f));
						p.GetComponent<AnimatedParticle>().reset(new Color(201f/255f,0f,0f,1f),0.86f);
						p.GetComponent<SpriteRenderer>().sortingLayerName = "pipes";
					}
				}
			}
			
			if(explodeTimer/2 == explosionSprites.Length){
				
				cupcake.reset();
				
				Destroy(this.gameObject);
				
			}
			
		}
		
		
		// Moves by movingSpeed per tick; without fastMode the speed shrinks by 0.82 each tick, so
		// a push at 8 gives 8, 6.56, 5.38 and so on.
		if(moveDirection == DogController.DIRECTION.RIGHT){
			GetComponent<Rigidbody2D>().MovePosition(transform.position + new Vector3(movingSpeed, 0,0));
		}else if(moveDirection == DogController.DIRECTION.LEFT){
			GetComponent<Rigidbody2D>().MovePosition(transform.position + new Vector3(-movingSpeed, 0,0));
		}else if(moveDirection == DogController.DIRECTION.UP){
			GetComponent<Rigidbody2D>().MovePosition(transform.position + new Vector3(0, movingSpeed,0));
		}else if(moveDirection == DogController.DIRECTION.DOWN){
			GetComponent<Rigidbody2D>().MovePosition(transform.position + new Vector3(0, -movingSpeed,0));
		}
		
		if(!fastMode){
			movingSpeed *= 0.82f;
		}
		
		if(bounceOnJellyTimer > 0){
			bounceOnJellyTimer ++;
			
			if(bounceOnJellyTimer == 6){
				bounceOnJellyTimer = 0;
			}
		}
	}
	
	/// <summary>
	/// Probes a radius-3 circle at the side marker facing dir; any collider in the mask except this
	/// bomb's own blocks the push. Only the four directions are handled.
	/// </summary>
	public bool canBePushed(DogController.DIRECTION dir){
		
		Collider2D[] hits = null;
		
		if(dir == DogController.DIRECTION.UP){
			hits = Physics2D.OverlapCircleAll(top.position, 3, collisionMask);
		}else if(dir == DogController.DIRECTION.DOWN){
			hits = Physics2D.OverlapCircleAll(bottom.position, 3, collisionMask);
		}else if(dir == DogController.DIRECTION.RIGHT){
			hits = Physics2D.OverlapCircleAll(right.position, 3, collisionMask);
		}else if(dir == DogController.DIRECTION.LEFT){
			hits = Physics2D.OverlapCircleAll(left.position, 3, collisionMask);
		}
		
		for(int i = 0; i < hits.Length; i++){
			
			if(hits[i].gameObject.tag == "cherry bomb" && hits[i].gameObject.GetComponent<CherryBomb>() == this){
				continue;
			}
			
			return false;
			
		}
		
		return true;
	}
	
	
	void OnCollisionEnter2D(Collision2D collision) {
		fastMode = false;
	}
	
	
	/// <summary>
	/// Guarded so a second call during the blast does not restart it.
	/// </summary>
	void explode(){
		if(explodeTimer == 0){
			explodeTimer = 1;
			explosion.SetActive(true);
			explosion.GetComponent<SpriteRenderer>().sprite = explosionSprites[0];
			
		}
	}
	
	/// <summary>
	/// Damages what is near the bomb: boss hits, breakable blocks within 48 units of a point offset
	/// by (+10, -10) from the block's position, and dog body parts touching a radius-36 circle,
	/// which kills the dog.
	/// </summary>
	void checkExplosionRange(){
		Level l = transform.parent.gameObject.GetComponent<Level>();
		
		if(l.bossCake != null){
			l.bossCake.checkForHits(new Vector2(transform.position.x, transform.position.y));
		}
		
		
		for(int i = l.breakableBlocks.Count-1; i >= 0; i--){
			Vector2 offsetFromBlock = new Vector2(transform.position.x - (l.breakableBlocks[i].transform.position.x + 10), transform.position.y - (l.breakableBlocks[i].transform.position.y -10));
			if(offsetFromBlock.magnitude < 48){
				l.breakableBlocks[i].destroyBlock();
			}
		}
		
		DogController dog = GameController.instance.dog;
		
		for(int i = 0; i < dog.bodyParts.Count; i++){
		
			Vector2 colPos = Vector2.zero;
			
			if(dog.bodyParts[i].collisionWithCircle(transform.position, 36, ref colPos)){
				dog.die(colPos,true);
			}
			
		}
		
		
		if(l == GameController.getCurrentLevel()){
			//Play sound effect
			SoundManager.getInstance().playSound("explosion",0.7f, false);
		}
	}
	
	/// <summary>
	/// Launches the bomb at a steady speed of 8 until it hits something, and suppresses tail pushes
	/// for five ticks.
	/// </summary>
	public void bounceOnJellyTile(DogController.DIRECTION direction){
		moveDirection = direction;
		movingSpeed = 8f;
		fastMode = true;
		bounceOnJellyTimer = 1;
	}
}
