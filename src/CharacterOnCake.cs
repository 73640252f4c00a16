/*
 * Animates a bride or groom figure on a boss cake and fires heart projectiles at the dog. Callers
 * trigger laugh, attack, getHurt and die. Each FixedUpdate first moves every live heart, dropping
 * smoke, testing for walls and the dog, and playing impact frames. It then picks one sprite by
 * priority: dead, laughing, attacking, hurt, then normal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterOnCake : MonoBehaviour {
	
	
	public class HEART {
		public GameObject go;
		public Vector2 velocity;
		public int timer;
		public int impactTimer;
	}
	

	public Sprite[] hurtSprites;
	public Sprite[] laughSprites;
	public Sprite[] attackSprites;
	public Sprite normalSprite;
	public Sprite deadSprite;
	public Sprite[] heartSprites;
	public Sprite[] heartImpactSprites;
	public Transform fireSpot;
	public List<HEART> hearts = new List<HEART>();
	public BossCake cake;
	
	private SpriteRenderer sr;
	
	private int laughTimer = 0;
	private int waitForAttackTimer = 0;
	private int hurtTimer = 0;
	private int deadTimer = 0;
	private float laughFrame = 0;
	private float attackFrame = 0;
	private int hurtFrame = 0;
	private bool isDying = false;
	
	private bool attackEnabled = false;

	private int attackFrequency = 220;
	public TYPE type;

	// Use this for initialization
	void Start () {
		sr = this.GetComponent<SpriteRenderer>();
		attackEnabled = false;
	}
	
	public enum TYPE {
		BRIDE = 0,
		GROOM = 1
	}
	
	void FixedUpdate () {
		
		// The loop walks backwards so that removing a finished heart doesn't skip the next one.
		for (int i=this.hearts.Count-1; i>=0;i--) {
			if (this.hearts[i].impactTimer==0) {
				this.hearts[i].go.transform.position+= new Vector3(this.hearts[i].velocity.x,this.hearts[i].velocity.y,0);
				
				// Each flight sprite lasts three ticks, and the seventh sprite (index 6) holds
				// from tick 18 on.
				int flightFrame = this.hearts[i].timer/3;
				if (flightFrame>=7) {
					flightFrame = 6;
				}
				this.hearts[i].go.GetComponent<SpriteRenderer>().sprite = this.heartSprites[flightFrame];
				this.hearts[i].timer++;

				// Every fourth tick a smoke puff is placed three velocity steps behind the heart,
				// shifted up to 6 units either side along the perpendicular.
				if ((this.hearts[i].timer % 4)==0) {
					Vector2 normal = new Vector2(-hearts[i].velocity.y, hearts[i].velocity.x);
					normal.Normalize();
					normal*=UnityEngine.Random.Range(-6.0f,6.0f);
					Vector3 pos = hearts[i].go.transform.position;
					pos-=new Vector3(hearts[i].velocity.x*3+normal.x,hearts[i].velocity.y*3+normal.y, -1);
					GameObject smoke = null;
					if (type==TYPE.GROOM) { 
						smoke = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().blueHeartSmokeParticles,0,pos,null);
					}
					if (type==TYPE.BRIDE) { 
						smoke = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().pinkHeartSmokeParticles,0,pos,null);
					}
					if (smoke!=null) {
						smoke.GetComponent<AnimatedParticle>().reset();
					}
				}

				// A radius-4 overlap test; hitting the dog kills it at the heart's position.
				Collider2D collider = Physics2D.OverlapCircle(new Vector2(this.hearts[i].go.transform.position.x,this.hearts[i].go.transform.position.y),4);
				if (collider!=null) {
					if (collider.gameObject.tag=="normal wall" || collider.gameObject.tag=="metal" || collider.gameObject.tag=="cherry bomb" || collider.gameObject.tag=="door") {
						this.hearts[i].impactTimer = 1;
						GameController.instance.screenShake(3.5f,3.5f);
					}
					if (collider.gameObject.tag=="dog body") {
						cake.dog.die(new Vector2(this.hearts[i].go.transform.position.x,this.hearts[i].go.transform.position.y), false);
						this.hearts[i].impactTimer = 1;
						GameController.instance.screenShake(3.5f,3.5f);
					}
				}
			}
			else {
				if (this.hearts[i].impactTimer==1) {
					SoundManager.getInstance().playSound("knife_hit", 0.85f);
				}
				this.hearts[i].go.GetComponent<SpriteRenderer>().sprite = this.heartImpactSprites[this.hearts[i].impactTimer/2];
				this.hearts[i].impactTimer++;
				// Impact sprites last two ticks each, so after showing indices 0 to 13 the heart
				// is handed to Particles.removeParticle at impactTimer 28.
				if (this.hearts[i].impactTimer/2==14) {
					Particles.getSharedInstance().removeParticle(this.hearts[i].go);
					hearts.Remove(hearts[i]);
				}
			}
		}
		
		if (this.deadTimer>0) {
			sr.sprite = this.deadSprite;
		}
		else if (this.laughTimer>0) {
			// laughFrame rises by 0.5 per tick, giving two ticks per sprite. After sprite 15 it
			// loops back to 3, so the frame-2 laugh sound plays once per laugh. Once 82 ticks have
			// passed, the laugh ends the next time the frame reaches 4.
			if (this.laughFrame == 16) {
				this.laughFrame=3;
			}
			if (this.laughFrame==2 && type==TYPE.BRIDE) {
				SoundManager.getInstance().playSound("laugh");
			}
			sr.sprite = this.laughSprites[(int)this.laughFrame];
			this.laughTimer++;
			this.laughFrame+=0.5f;
			if (this.laughTimer>=82 && this.laughFrame==4) {
				this.laughTimer=0;
			}
		}
		else if (attackFrame>0) {
			// Each attack sprite lasts four ticks. The heart is fired when attackFrame hits
			// exactly 8 (28 ticks in), and the animation ends when the index would pass 16.
			sr.sprite = this.attackSprites[(int)(this.attackFrame-1)];
			this.attackFrame+=0.25f;
			if (attackFrame==8) {
				this.fireHeart();
				GameController.instance.screenShake(2.5f,2.5f);
			}
			if ((int)(attackFrame-1)>16) {
				attackFrame=0;
			}
		}
		else if (this.hurtTimer>0) {
			// Two hurt sprites alternate every two ticks until stopGettingHurt clears the timer.
			this.hurtFrame = (this.hurtTimer/2)%2;
			sr.sprite = this.hurtSprites[this.hurtFrame];
			this.hurtTimer++;
		}
		else {
			sr.sprite = this.normalSprite;
		}
	}
	

	public void laugh() {
		if (this.laughTimer==0) {
			laughTimer = 1;
			laughFrame = 0;
		}
	}
	
	public void attack() {
		if (attackFrame==0 && this.attackEnabled) {
			this.laughTimer=0;
			this.attackFrame = 1;
		}
	}
	
	public void setAttackEnabled(bool enabled) {
		this.attackEnabled = enabled;
	}
	

	public void fireHeart() {

		if (!attackEnabled) {
			return;
		}

		GameObject heart = null; 
		if (type==TYPE.BRIDE) {
			heart = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().pinkHeartParticles,0,new Vector3(fireSpot.position.x,fireSpot.position.y,-5),null);
		}
		if (type==TYPE.GROOM) {
			heart = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().blueHeartParticles,0,new Vector3(fireSpot.position.x,fireSpot.position.y,-5),null);
		}

		// The heart is aimed at the dog's position at firing time, then normalised and scaled to
		// 1.2 units per tick, so it flies straight without homing.
		Vector2 to_dog_d = new Vector2(cake.dog.transform.position.x-fireSpot.position.x , cake.dog.transform.position.y-fireSpot.position.y);
		to_dog_d.Normalize();
		
		hearts.Add(new HEART() { go = heart, velocity = to_dog_d*1.2f});
		
		
		SoundManager.getInstance().playSound("door_lock_break", 0.7f);
	}
	
	public void getHurt(bool dying=false) {
		if (this.hurtTimer==0) {
			this.hurtTimer=1;
			// Getting hurt cancels an attack in progress; repeat calls while already hurt are
			// ignored.
			attackFrame = 0;
			isDying = dying;
		}
	}
	
	public void stopGettingHurt() {
		this.hurtTimer=0;
	}
	
	public void die() {
		this.deadTimer = 1;
	}

	public void destroyHearts() {

		for (int i=0; i<hearts.Count;i++) {

			// Forces every heart into its impact animation, so each one plays the hit sound and is
			// removed by FixedUpdate.
			this.hearts[i].impactTimer = 1;
		}

	}

}
