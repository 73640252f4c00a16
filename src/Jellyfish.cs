/*
 * Runs a jellyfish enemy that swims toward the dog in pulses, crackles with short-lived lightning,
 * and kills the dog on contact. FixedUpdate cycles a swim animation: it steers toward the nearest
 * point on the dog during the early frames, gives a single thrust along that heading at a fixed
 * frame, then pauses before the next cycle. Lightning effects are taken from the shared Particles
 * pool at anchor points on the body, followed for four frames, and returned to the pool. While any
 * bolt is young the lit sprite set is shown. escape makes the jellyfish turn away, speed up and
 * stop colliding.
 */
using UnityEngine;
using System.Collections.Generic;

public class Jellyfish : MonoBehaviour {
	public Sprite[] normalSprites;
	public Sprite[] lightupSprites;
	public Sprite[] lightning1Sprites;
	public Sprite[] lightning2Sprites;
	public Sprite[] lightning3Sprites;
	public Sprite[] lightning4Sprites;
	public Sprite[] lightning5Sprites;
	public LayerMask groundCollisionMask;
	public Transform[] lightningsTall;
	public Transform[] lightningsShort;

	SpriteRenderer sr;
	int animateTimer = 1;
	int pauseTimer = 0;
	float speed = 0.2f;
	float targetAngleRad;
	float angleRad;
	int bounceTimer = 0;
	bool escaping = false;
	int timeSinceLighting = 0;

	/// <summary>
	/// One lightning effect: which sprite set it uses, which anchor it follows, whether that anchor
	/// comes from the tall or short array, and how many frames it has shown.
	/// </summary>
	public class LIGHTNING{
		public int graphType;
		public int indexPos;
		public bool tall = true;
		public int frame;
		public GameObject go;
	}

	List<LIGHTNING> lightnings = new List<LIGHTNING>();

	private Level level;
	private Vector3 startPosition;
	// Use this for initialization
	void Start () {
		sr = GetComponent<SpriteRenderer>();
		level = gameObject.transform.parent.GetComponent<Level>();
		level.jellyfishes.Add (this);
		startPosition = transform.position;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (GameController.instance.frozen)
			return;

		timeSinceLighting ++;
		// After more than 5 steps a bolt has a 1-in-25 chance each step, and one is forced once 35
		// steps have passed since the last.
		if(((Random.Range(0,25) == 0 && timeSinceLighting > 5 )|| timeSinceLighting >=35)){
			timeSinceLighting = 0;
			// Random.Range with ints excludes the upper bound, so anchors 0 to 6 are used and
			// graphType is 0 to 3; each anchor array needs seven entries.
			int indexPos = Random.Range(0,7);
			int graphType = Random.Range(0,4);
			Vector2 pos;
			// Tall anchors are used while animateTimer is 5 to 12.
			bool tall = animateTimer >= 5 && animateTimer <= 12;
			if(tall){
				pos = lightningsTall[indexPos].position;
			}else{			
				pos = lightningsShort[indexPos].position;
			}
			GameObject go = Particles.getSharedInstance ().addParticle (Particles.getSharedInstance ().lightningParticles, 0, (Vector3)pos);
			LIGHTNING l = new LIGHTNING(){indexPos = indexPos, go = go, graphType = graphType, tall=tall};
			lightnings.Add(l);
		}
		bool normalSprite = true;
		for (int i = 0; i < lightnings.Count; i++) {
			// Any bolt at frame 0, 1 or 2 switches the body to the lit sprites.
			if(lightnings[i].frame <= 2){
				normalSprite = false;
				break;
			}
		}
		if (animateTimer > 0) {
			if(normalSprite){
				sr.sprite = normalSprites[animateTimer/2];
			}else{
				sr.sprite = lightupSprites[animateTimer/2];
			}
			animateTimer ++;
			// Steering runs while animateTimer is at most 13 after the increment. Each step closes
			// one twelfth of the shortest angular gap, or all of it while bouncing.
			if(animateTimer/2 <= 6){
				findDirection();
				float easeDivisor = 12;
				if(bounceTimer > 0){
					easeDivisor = 1;
				}
				angleRad += minimumAngle(targetAngleRad - angleRad)/easeDivisor;
				// The 90 degree offset maps a heading of 0 radians, along +x, to a z rotation of
				// -90.
				float angle = angleRad*180/Mathf.PI - 90;
				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, angle));
				transform.rotation = rotation;
			}
			// animateTimer 1 to 37 shows sprites 0 to 18. At 38 the cycle ends and a pause starts
			// that holds sprite 18 until pauseTimer reaches 30.
			if(animateTimer/2 == 19){
				animateTimer = 0;
				pauseTimer = 1;
			}
		}else if(pauseTimer > 0){
			pauseTimer ++;
			if(pauseTimer == 30){
				pauseTimer = 0;
				animateTimer = 1;
			}
			if(normalSprite){
				sr.sprite = normalSprites[18];
			}else{
				sr.sprite = lightupSprites[18];
			}
		}
		
		// Any collision starts a 30-step window. During it, while speed exceeds 30, the heading
		// eases toward the actual velocity by one eighth of the gap per step.
		if (bounceTimer > 0) {
			bounceTimer ++;
			if(bounceTimer == 30){
				bounceTimer = 0;
			}

			Vector2 velocity = GetComponent<Rigidbody2D>().velocity;	
			if(velocity.magnitude > 30){
				velocity.Normalize();
				targetAngleRad = Mathf.Atan2(velocity.y,velocity.x);
				angleRad += minimumAngle(targetAngleRad - angleRad)/8;
				float angle = angleRad*180/Mathf.PI - 90;
				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, angle));
				transform.rotation = rotation;
			}
		}
		
		// Rotation is set only by this script, so physics spin is cancelled every step.
		GetComponent<Rigidbody2D>().angularVelocity = 0;

		for (int i = lightnings.Count-1; i >=0; i--) {
			// A bolt shows frames 0 to 3 and is returned to the pool when its frame reaches 4.
			if(lightnings[i].frame == 4){
				Particles.getSharedInstance().removeParticle(lightnings[i].go);	
				lightnings.RemoveAt(i);
			}else{
				if(lightnings[i].tall){
					lightnings[i].go.transform.position = lightningsTall[lightnings[i].indexPos].position;
				}else{
					lightnings[i].go.transform.position = lightningsShort[lightnings[i].indexPos].position;
				}
				if(lightnings[i].graphType == 0){
					lightnings[i].go.GetComponent<SpriteRenderer>().sprite = lightning1Sprites[lightnings[i].frame];
				}else if(lightnings[i].graphType == 1){
					lightnings[i].go.GetComponent<SpriteRenderer>().sprite = lightning2Sprites[lightnings[i].frame];
				}else if(lightnings[i].graphType == 2){
					lightnings[i].go.GetComponent<SpriteRenderer>().sprite = lightning3Sprites[lightnings[i].frame];
				} else if(lightnings[i].graphType == 3){
					lightnings[i].go.GetComponent<SpriteRenderer>().sprite = lightning4Sprites[lightnings[i].frame];
				} else if(lightnings[i].graphType == 4){
					lightnings[i].go.GetComponent<SpriteRenderer>().sprite = lightning5Sprites[lightnings[i].frame];
				}
				lightnings[i].frame ++;
			}
		}
		
		// animateTimer equals 11 once per cycle, so this is the single thrust: speed 80 along the
		// heading, or 200 while escaping, and only in the current level.
		if (animateTimer == 11 && transform.parent.GetComponent<Level>() == GameController.getCurrentLevel()) {
			if(!escaping){
				GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Cos(angleRad)*80,Mathf.Sin(angleRad)*80);
			}else{
				GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Cos(angleRad)*200,Mathf.Sin(angleRad)*200);
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision){
		bounceTimer = 1;
		if (collision.gameObject.tag == "dog body" && !escaping ) {
			DogController dog = GameController.instance.dog;
			Vector2 point = collision.contacts[0].point;
			dog.die(point);
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}

	void findDirection(){
		if (escaping) {
			return;
		}
		DogController d = GameController.instance.dog;
		float minDist = 10000;
		Vector2 bestPoint = Vector2.zero;
		for (int i = 0; i < d.bodyParts.Count; i++) {
			Vector2 v = d.bodyParts[i].closestPointTo(new Vector2(transform.position.x,transform.position.y));
			Vector2 dv = v - new Vector2(transform.position.x,transform.position.y);			
			float dis = dv.magnitude;
			if(dis < minDist){
				minDist = dis;
				bestPoint = v;
			}
		}

		// In a level with a ChallengeController it aims at the dog's own transform instead of the
		// nearest body point. With no body parts and no controller, the target stays at the world
		// origin.
		if (level.gameObject.GetComponent<ChallengeController> () != null) {
			bestPoint = d.transform.position;
		}

		Vector2 target = bestPoint - new Vector2(transform.position.x,transform.position.y);
		target.Normalize();
		targetAngleRad = Mathf.Atan2(target.y,target.x);
	}

	/// <summary>
	/// Wraps an angle into [-pi, pi] so turns take the short way; for example, 3pi/2 becomes -pi/2.
	/// </summary>
	float minimumAngle(float a){
		while (a < -Mathf.PI) {
			a += 2*Mathf.PI;
		}
		while (a > Mathf.PI) {
			a -= 2*Mathf.PI;
		}		
		return a;
	}

	/// <summary>
	/// Reversing the target, and skipping findDirection from now on, makes it head away. The
	/// disabled collider stops further contacts, including dog kills.
	/// </summary>
	public void escape(){
		escaping = true;
		GetComponent<CircleCollider2D>().enabled = false;
		targetAngleRad += Mathf.PI;
	}

	public void resetPosition(){
		transform.position = startPosition;		
		bounceTimer = 0;
		angleRad =0;
		targetAngleRad = 0;
		pauseTimer =0;
		animateTimer = 1;
	}
}
