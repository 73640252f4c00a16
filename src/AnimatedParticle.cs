/*
 * Animates a pooled sprite particle frame by frame and, when it touches a wall tile or the dog's
 * body, turns it into splat and droplet particles stuck to the surface it hit. FixedUpdate
 * advances the frame counter, runs an optional fade-out, expires the particle after lifeTime steps
 * and moves it by its own damped velocity when it has no Rigidbody2D. The trigger callbacks find
 * which open face of a 20-unit wall tile was hit and spawn splats and droplets there through the
 * shared Particles pool, and collisionWithDog does the same against the dog's body segments.
 * Spawned droplets are listed in level.droplets, which spotIsClean reads to keep droplets at least
 * 7 units apart. reset(Color,float) must run after a particle is taken from the pool, because it
 * fetches the parent Level and pushes color and threshold into the material.
 */
using UnityEngine;
using System;

public class AnimatedParticle : MonoBehaviour {

	
	/// <summary>
	/// Animation frames, each shown for frameRateDivider fixed steps.
	/// </summary>
	public Sprite[] sprites;	
	SpriteRenderer sr;
	/// <summary>
	/// With 2, the frame index is timer/2, so timer 0 and 1 show frame 0 and timer 2 and 3 show
	/// frame 1.
	/// </summary>
	public int frameRateDivider=2;
	/// <summary>
	/// Number of fixed steps before the particle returns itself to the pool; zero or less turns
	/// expiry off.
	/// </summary>
	public int lifeTime=60;
	public Color color=new Color(1.0f,0.0f,0.0f,1.0f);
	/// <summary>
	/// Sent to the material's _Threshold and copied into every splat and droplet this particle
	/// spawns.
	/// </summary>
	public float colorThreshol=0.8f;
	/// <summary>
	/// Taken from the parent in reset(Color,float); used for tile lookups and the shared droplet
	/// list.
	/// </summary>
	Level level;

	/// <summary>
	/// Fixed steps since the last reset; it drives the frame, the lifetime and the delay before
	/// collisions count.
	/// </summary>
	public int timer;
	public bool stopOnEnd;
	public bool destroyOnEnd;
	public bool createsSplat;
	public bool createsDropLet;
	/// <summary>
	/// Splat variant index is size-1, so size 1 picks variant 0.
	/// </summary>
	public int size=1;
	/// <summary>
	/// Trigger handling is ignored while timer is below this value.
	/// </summary>
	int collisionStartCounter;
	/// <summary>
	/// 0 means not fading; fadeToDeath sets it to 1 and FixedUpdate counts it up.
	/// </summary>
	int fadeTimer;
	enum SIDES{NONE,TOP,BOTTOM,LEFT,RIGHT};

	/// <summary>
	/// Added to the position each fixed step when there is no Rigidbody2D, then scaled by
	/// velicityDamp, so a damp of 0.5 halves the step every frame.
	/// </summary>
	public Vector2 linearVelocity;
	public float velicityDamp;

	// Use this for initialization
	void Awake () {
		// Cached once here; FixedUpdate and reset(Color,float) use sr, so Awake must have run
		// first.
		sr = GetComponent<SpriteRenderer> ();
	}

	/// <summary>
	/// Clears only the counters and the velocity; level, color, scale, sorting layer and fade state
	/// are kept.
	/// </summary>
	public void reset(){
		timer = 0;
		collisionStartCounter = 0;
		linearVelocity = Vector2.zero;
	}

	/// <summary>
	/// Full reset for pool reuse: undoes the mirrored x scale and the "pipes" sorting layer that
	/// spawning code may have set, reapplies color and threshold, stops any fade and restores full
	/// opacity.
	/// </summary>
	public void reset(Color c,float ct=0.8f){
		if (transform.parent != null) {
			level = transform.parent.GetComponent<Level>();
		}
		timer = 0;
		collisionStartCounter=0;

		Vector3 v = transform.localScale;
		v.x = 1;

		transform.localScale = v;
		GetComponent<SpriteRenderer> ().sortingLayerName = "Default";

		setColor (c);
		setThreshold (ct);
		fadeTimer = 0;

		// The fade writes alpha into sr.color, so it goes back to opaque white; the tint lives in
		// the material.
		sr.color = new Color (1, 1, 1, 1);
		linearVelocity = Vector2.zero;
	}

	public void setColor(Color c){
		color = c;
		GetComponent<SpriteRenderer> ().material.SetColor ("_Color",color);
	}

	public void setCollisionStart(int t){
		collisionStartCounter = t;
	}

	public void setThreshold(float t){
		colorThreshol = t;
		GetComponent<SpriteRenderer> ().material.SetFloat ("_Threshold",t);
	}

	public void setLinearVelocity(Vector2 vel){
		linearVelocity = vel;
	}

	void FixedUpdate () {
		// Past the last frame the particle leaves the pool, holds its last frame or wraps.
		// Example: 5 sprites, divider 2, timer 12 gives t 6, which wraps to 1.
		int t = timer / frameRateDivider;
		if(t>=sprites.Length){
			if(destroyOnEnd){
				Particles.getSharedInstance().removeParticle(gameObject);
				return;
			}
			if(stopOnEnd){
				t=sprites.Length-1;
			}else{
				t %= sprites.Length;
			}
		}
		sr.sprite = sprites [t];
		timer++;

		// Alpha is 1 - fadeTimer/40, so it reaches 0 when fadeTimer is 40, 39 steps after
		// fadeToDeath; then the droplet leaves level.droplets and returns to the pool.
		if (fadeTimer > 0) {
			fadeTimer++;
			float f =  1.0f - fadeTimer/40.0f ;
			sr.color = new Color(1,1,1,f);
			if(f <=0 ){
				fadeTimer = 0 ;
				level.droplets.Remove(gameObject);
				Particles.getSharedInstance().removeParticle(gameObject);
				return;
			}
		}

		// An equality test, so expiry fires only on the exact step timer reaches lifeTime.
		if (lifeTime > 0 && timer == lifeTime) {
			Particles.getSharedInstance().removeParticle(gameObject);
			timer = 0;
		}

		if (createsDropLet) {
			collisionWithDog ();
		}
		
		// Moving by hand only without a Rigidbody2D keeps this motion from stacking on physics.
		if (GetComponent<Rigidbody2D>() == null && linearVelocity != Vector2.zero) {
			transform.position +=new Vector3(linearVelocity.x,linearVelocity.y);
			linearVelocity *= velicityDamp;
		}
	}

	//v-p is the vector from the base of the line to the point (), adding a scalar multiple of the line segment's direction vector
	public static Vector2 closestPointToLine(Vector2 pt, Vector2 end1, Vector2 end2,bool allowOutside=false){
		Vector2 dif = end2 - end1;
		float along =  dotProd (pt-end1, end2 - end1) / dif.sqrMagnitude ;
		if(!allowOutside){
			if (along < 0) {
				along = 0;
			}
			if (along > 1) {
				along = 1;
			}
		}
			Vector3 actualPt = lerp (end1,end2, along);
		return (Vector2)actualPt;
	}

	/// <summary>
	/// Only x and y count; z is ignored.
	/// </summary>
	public static float dotProd(Vector3 v1,Vector3 v2){
		return v1.x * v2.x + v1.y * v2.y ;
	}

	/// <summary>
	/// Not clamped, so along outside 0..1 extrapolates past the ends.
	/// </summary>
	public static Vector3 lerp(Vector3 v1,Vector3 v2,float along){
		return v1+(v2-v1)*along ;
	}

	/// <summary>
	/// A particle that already overlaps a wall when collisionStartCounter runs out gets no new
	/// enter event, so stays are handled the same way.
	/// </summary>
	void OnTriggerStay2D(Collider2D other){
		OnTriggerEnter2D (other);
	}

	/// <summary>
	/// Tests the particle against each dog body part; on the first hit it puts a droplet on the
	/// segment face nearer the particle and a splat at the same place, records the droplet, then
	/// returns this particle to the pool and stops.
	/// </summary>
	void collisionWithDog () {
		// The first 17 steps after a reset are skipped.
		if (timer <= 16) {
			//give it a moment to clear the queue
			return;
		}
		// Particles within 20 units of the dog's head create nothing.
		Vector2 dist = new Vector2 (transform.position.x - GameController.instance.dog.getHeadPosition ().x,transform.position.y - GameController.instance.dog.getHeadPosition ().y);
		float distFloat = dist.magnitude;
		if (distFloat < 20) {
			return;
		}

		//now check the segments
		DogController d = GameController.instance.dog;
		for(int i=0; i < d.bodyParts.Count; i++){
			bool collisionTest = d.bodyParts[i].collideWithPoint(transform.position);
			if(collisionTest)
			{
				//make a variation each time
				int variant = UnityEngine.Random.Range(0,3);

				float xVal = transform.position.x;
				float yVal = transform.position.y;
				Vector3 dropLetPos = Vector3.zero;
				GameObject dropLet = null;

				//make the location more nuanced to look natural
				if( d.bodyParts[i].direction == DogController.DIRECTION.RIGHT || d.bodyParts[i].direction == DogController.DIRECTION.LEFT){
					// Keeps xVal 10 units inside the segment. A RIGHT segment spans position.x to
					// position.x+length; with x 100 and length 60, xVal 105 becomes 110 and 170
					// becomes 150.
					if( d.bodyParts[i].direction == DogController.DIRECTION.RIGHT){
						if(xVal < d.bodyParts[i].position.x + 10){
							xVal = d.bodyParts[i].position.x + 10;
						}else if (xVal > d.bodyParts[i].position.x + d.bodyParts[i].length - 10){
							xVal = d.bodyParts[i].position.x + d.bodyParts[i].length - 10;
						}
					}else if(d.bodyParts[i].direction == DogController.DIRECTION.LEFT){
						// A LEFT segment spans position.x-length to position.x.
						if(xVal < d.bodyParts[i].position.x -  d.bodyParts[i].length + 10){
							xVal = d.bodyParts[i].position.x -  d.bodyParts[i].length + 10;
						}else if (xVal > d.bodyParts[i].position.x + -  10){
							xVal = d.bodyParts[i].position.x -  10;
						}
					}
					// Above the segment the droplet sits 4.5 units above its line from
					// dropletParticles; below, 4.5 units under it from topDropletParticles.
					if(transform.position.y > d.bodyParts[i].position.y){
						dropLetPos = new Vector3 (xVal,d.bodyParts[i].position.y + 4.5f, 0);
						if(spotIsClean(dropLetPos)){
							int index;
							// When the returned index is non-negative and the level already has
							// droplets, the pool entry at that index is told to fade out.
							dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().dropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
							if(index >=0 && level.droplets.Count > 0){										
								Particles.getSharedInstance().dropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
							}
							// A null droplet ends the method before the splat is made and before
							// this particle is removed.
							if(dropLet==null){
								return;
							}
							dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							// The "pipes" layer is undone by reset when the droplet is reused.
							dropLet.GetComponent<SpriteRenderer>().sortingLayerName="pipes";
						}
					}else{
						dropLetPos = new Vector3 (xVal,d.bodyParts[i].position.y - 4.5f, 0);
						if(spotIsClean(dropLetPos)){
							int index;
							dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().topDropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
							if(index >= 0 && level.droplets.Count > 0){
								Particles.getSharedInstance().topDropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
							}
							if(dropLet==null){
								return;
							}
							dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							dropLet.GetComponent<SpriteRenderer>().sortingLayerName="pipes";
						}
					}
				}
				else if (d.bodyParts[i].direction == DogController.DIRECTION.UP || d.bodyParts[i].direction == DogController.DIRECTION.DOWN){
					// An UP segment spans position.y to position.y+length and a DOWN one
					// position.y-length to position.y; yVal is kept 10 units inside either way.
					if( d.bodyParts[i].direction == DogController.DIRECTION.UP){
						if(yVal < d.bodyParts[i].position.y + 10){
							yVal = d.bodyParts[i].position.y + 10;
						}else if (yVal > d.bodyParts[i].position.y + d.bodyParts[i].length - 10){
							yVal = d.bodyParts[i].position.y + d.bodyParts[i].length - 10;
						}
					}else if(d.bodyParts[i].direction == DogController.DIRECTION.DOWN){
						if(yVal < d.bodyParts[i].position.y -  d.bodyParts[i].length + 10){
							yVal = d.bodyParts[i].position.y -  d.bodyParts[i].length + 10;
						}else if (yVal > d.bodyParts[i].position.y + -  10){
							yVal = d.bodyParts[i].position.y -  10;
						}
					}
					// Droplets right of the segment are mirrored with x scale -1; those on the
					// left are not.
					if(transform.position.x > d.bodyParts[i].position.x){
						dropLetPos = new Vector3 (d.bodyParts[i].position.x + 4.5f,yVal, 0);
						if(spotIsClean(dropLetPos)){
							int index;
							dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().sideDropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
							if(index >= 0 && level.droplets.Count > 0){
								Particles.getSharedInstance().sideDropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
							}
							if(dropLet==null){
								return;
							}
							dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							dropLet.GetComponent<SpriteRenderer>().sortingLayerName="pipes";
							Vector3 v = dropLet.transform.localScale;
							v.x = -1;
							dropLet.transform.localScale = v;
						}
					}else{
						dropLetPos = new Vector3 (d.bodyParts[i].position.x - 4.5f,yVal, 0);
						if(spotIsClean(dropLetPos)){
							int index;
							dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().sideDropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
							if(index >= 0 && level.droplets.Count > 0){
								Particles.getSharedInstance().sideDropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
							}
							if(dropLet==null){
								return;
							}
							dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							dropLet.GetComponent<SpriteRenderer>().sortingLayerName="pipes";
						}
					}
				}
				// The splat is placed at dropLetPos even if spotIsClean refused a droplet, and
				// then no droplet is recorded.
				GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles, size-1,dropLetPos,level.gameObject.transform);
				splat.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
				
				

				if(dropLet!=null){
					// The level list is the one spotIsClean and the fade read.
					d.bodyParts[i].droplets.Add(dropLet);
					level.droplets.Add(dropLet);
				}
				Particles.getSharedInstance().removeParticle(gameObject);
				break;
			}
		}

	}

	/// <summary>
	/// Treats squareTopLeft as the top-left corner of a 20x20 tile. Within its x span, a point
	/// within 8 units of the top edge is TOP if the tile above is empty, otherwise BOTTOM if the
	/// tile below is empty or a door; within its y span, LEFT or RIGHT by the same rule. A face
	/// covered by a neighbour gives NONE. Example: corner (100,-40), point (110,-45) gives TOP.
	/// </summary>
	AnimatedParticle.SIDES findCollisionSideInSquare(Vector3 squareTopLeft,Vector3 pos,int xT,int yT){
		AnimatedParticle.SIDES side = SIDES.NONE;
		if (pos.x > squareTopLeft.x && pos.x < squareTopLeft.x + 20) {
						if (Mathf.Abs (pos.y - squareTopLeft.y) < 8) {
								if(level.getTile(xT,yT-1)==null){                    
										side = SIDES.TOP;
								}
						} else {
							if(level.getTile(xT,yT+1)==null || level.getTile(xT,yT+1).flag == "door"){
										side = SIDES.BOTTOM;
							}
						}
		} else if (pos.y < squareTopLeft.y && pos.y > squareTopLeft.y - 20) {
						if (Mathf.Abs (pos.x - squareTopLeft.x) < 8) {
							if(level.getTile(xT-1,yT)==null){                    
										side = SIDES.LEFT;
								}
						} else {
							if(level.getTile(xT+1,yT)==null){                      
										side = SIDES.RIGHT;
								}
						}
				}

		return side;
	}

	
	void OnTriggerEnter2D(Collider2D other){
		// Collisions wait until timer reaches collisionStartCounter.
		if (timer < collisionStartCounter) {
			return;		
		}
		AnimatedParticle.SIDES side =AnimatedParticle.SIDES.NONE;

		// World tile indices. Unary minus binds before the division, so y -50 gives -(-60)/20 = 3;
		// x 130 gives 140/20 = 7.
		int xT = (int) (other.gameObject.transform.position.x + 10) / 20;
		int yT = -(int) (other.gameObject.transform.position.y - 10) / 20;
		if(yT < 0){
			yT--;
		}
		// Local indices feed the neighbour lookups in level.getTile; world indices place the
		// spawned particles.
		int locXT = (int) (other.gameObject.transform.localPosition.x + 10) / 20;
		int locYT = -(int) (other.gameObject.transform.localPosition.y - 10) / 20;
		

		// Only these two tags react; other triggers do nothing.
		if (other.gameObject.tag == "normal wall" || other.gameObject.tag == "metal") {
						//first check which side of the wall and spriteoff the customDropLets!
						side = findCollisionSideInSquare(other.gameObject.transform.position,transform.position,locXT,locYT);
						// A hit on a covered face just returns the particle to the pool.
						if(side == SIDES.NONE){
							Particles.getSharedInstance().removeParticle(gameObject);
								return;
						}
						// The particle is returned to the pool here, but the method still goes on
						// to spawn at the hit point.
						Particles.getSharedInstance().removeParticle(gameObject);

						//create the original splat
						float xDif=transform.position.x - (xT*20 + 10);
						if(xDif > 4){
							xDif = 4;
						}else if (xDif < -4){
							xDif = -4;
						}

						// The tile centre in y is -yT*20-10.
						float yDif =transform.position.y - (-yT*20 -10); 
						if(yDif > 4){
							yDif = 4;
						}else if (yDif < -4){
							yDif = -4;
						}

						if(createsSplat){
							if(side == SIDES.TOP){
								 // Face offsets from the tile corner are y -1 top, -19 bottom, x
								 // +1 left, +19 right; splats use z 11 and droplets z 5.
								 Vector3 pos = new Vector3(xT*20,-yT*20,0) + new Vector3(10+xDif,-1,11);
								 GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles, size-1,pos,level.gameObject.transform);
								splat.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							}else if(side == SIDES.BOTTOM){
								Vector3 pos = new Vector3(xT*20,-yT*20,0) + new Vector3(10+xDif,-19,11);
								GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles, size-1,pos,level.gameObject.transform);
								splat.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							}else if(side == SIDES.LEFT){
								Vector3 pos = new Vector3(xT*20,-yT*20,0) + new Vector3(1,-10+yDif,11);
								GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles, size-1,pos,level.gameObject.transform);
								splat.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
							}else if(side == SIDES.RIGHT){
								Vector3 pos = new Vector3(xT*20,-yT*20,0) + new Vector3(19,-10+yDif,11);
								GameObject splat = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().splatParticles, size-1,pos,level.gameObject.transform);
								splat.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
								
								// Splats on the right face are mirrored.
								Vector3 v=splat.transform.localScale;
								v.x=-1;
								splat.transform.localScale=v;
							}
						}

						//drop lets
						if(createsDropLet){
							int variant=UnityEngine.Random.Range(0,3);
							if(side == SIDES.TOP){
								Vector3 dropLetPos= new Vector3(xT*20,-yT*20,0) + new Vector3(10+xDif,-1,5);
								if(spotIsClean(dropLetPos)){
									int index;
									GameObject dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().dropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
									if(index >= 0 && level.droplets.Count > 0){
										Particles.getSharedInstance().dropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
									}
									// On null the splat made above stays.
									if(dropLet==null){
										return;
									}
									dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
									level.droplets.Add(dropLet);
								}
							}else if(side == SIDES.BOTTOM){
								Vector3 dropLetPos= new Vector3(xT*20,-yT*20,0) + new Vector3(10+xDif,-19,5);
								if(spotIsClean(dropLetPos)){
									int index;
									GameObject dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().topDropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
									if(index >= 0 && level.droplets.Count > 0){
										Particles.getSharedInstance().topDropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
									}
									if(dropLet==null){
										return;
									}
									dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
									level.droplets.Add(dropLet);
								}
							}else if(side == SIDES.LEFT){
								Vector3 dropLetPos= new Vector3(xT*20,-yT*20,0) + new Vector3(1,-10+yDif,5);
								if(spotIsClean(dropLetPos)){
									int index;
									GameObject dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().sideDropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
									if(index >= 0 && level.droplets.Count > 0){
										Particles.getSharedInstance().sideDropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
									}
									if(dropLet==null){
										return;
									}
									dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
									level.droplets.Add(dropLet);
								}
							}else if(side == SIDES.RIGHT){
								Vector3 dropLetPos= new Vector3(xT*20,-yT*20,0) + new Vector3(19,-10+yDif,5);
								if(spotIsClean(dropLetPos)){
									int index;
									GameObject dropLet = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().sideDropletParticles, variant,dropLetPos,level.gameObject.transform,out index);
									if(index >=0 && level.droplets.Count > 0){
										Particles.getSharedInstance().sideDropletParticles[index].GetComponent<AnimatedParticle>().fadeToDeath();
									}
									if(dropLet==null){
										return;
									}
									dropLet.GetComponent<AnimatedParticle>().reset(color,colorThreshol);
									Vector3 v=dropLet.transform.localScale;
									v.x=-1;
									dropLet.transform.localScale=v;
									level.droplets.Add(dropLet);
								}
							}
						}
					}
		}

	public void fadeToDeath(){
		// A fade in progress is not restarted by further calls.
		if (fadeTimer == 0) {
			fadeTimer = 1;		
		}
	}

	/// <summary>
	/// False if any recorded droplet lies within 7 units; comparing squared distance with 49 avoids
	/// a square root. An empty list gives true.
	/// </summary>
	bool spotIsClean(Vector3 pos){
		for(int i=0;i < level.droplets.Count;i ++){
			if((level.droplets[i].transform.position - pos).sqrMagnitude <= 7*7){
				return false;
			}
		}
		return true;
	}

}
