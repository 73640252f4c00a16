/*
 * Runs a repeating acid cycle for one bottle: a wait phase, then a puddle animation, then a
 * falling drop taken from the shared acid drop pool. The drop speeds up as it falls and splashes
 * on the first non-dog collider in collisionMask, and it kills the dog if it touches any body
 * part. After the splash animation, the drop goes back to the pool.
 */
using UnityEngine;

public class PoisonBottle : MonoBehaviour 
{
	public GameObject puddle;

	public Sprite[] puddleSprites;

	public Sprite[] dropSprites;

	public Sprite[] splashSprites;

	public GameObject drop_pref;

	public LayerMask collisionMask;

	private GameObject drop;
	
	private float dropSpeed;
	
	private int puddleTimer;

	private int dropTimer;

	private int splashTimer;

	/// <summary>
	/// Counts from its start value up to 90, then hands over to the puddle phase.
	/// </summary>
	private int waitTimer = 1;

	private void Start()
	{

	}

	/// <summary>
	/// Shifts this bottle's phase within the cycle. Timing 2 starts the count at 44, so the first
	/// puddle comes 46 frames in instead of 89. Timing 3 starts it at 89, so the puddle comes on
	/// the next frame.
	/// </summary>
	public void setTiming(int t)
	{
		if (t == 2)
		{
			waitTimer = 44;
		}
		
		if (t == 3)
		{
			waitTimer = 89;
		}
	}

	private void FixedUpdate()
	{
		// Returning here pauses every timer, so a frozen game resumes the cycle where it stopped.
		if (GameController.instance.frozen)
		{
			return;
		}

		if (waitTimer > 0)
		{
			puddle.GetComponent<SpriteRenderer>().sprite = puddleSprites[0];
			
			waitTimer++;
			
			if (waitTimer == 90)
			{
				waitTimer = 0;

				// The puddle block below runs in this same frame, so frame 1 is shown at once.
				puddleTimer = 1;
			}
		}
		
		if (puddleTimer > 0)
		{
			puddle.GetComponent<SpriteRenderer>().sprite = puddleSprites[puddleTimer];

			// drop
			if (puddleTimer == 15)
			{
				Particles.getSharedInstance();

				drop = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().acidDropParticles, 0, transform.position + new Vector3(10, -33, 0));
				
				// If the pool group is full, no drop is started in this cycle.
				if (drop != null)
				{
					drop.transform.parent = transform.parent;

					drop.transform.position = new Vector3(transform.position.x + 10, transform.position.y - 32, 14);
					
					dropTimer = 1;

					dropSpeed = 0;
				}
			}

			puddleTimer++;
			
			if (puddleTimer == 30)
			{
				puddleTimer = 0;
				
				waitTimer = 1;
			}
		}

		if (dropTimer > 0)
		{
			drop.GetComponent<SpriteRenderer>().sprite = dropSprites[dropTimer / 2 % 12];

			drop.transform.Translate(new Vector2(0, -dropSpeed));

			// accelerate the drop
			dropSpeed += 0.2f;
			
			// At 0.2 per frame, the drop reaches its top speed of 6 after 30 frames.
			if (dropSpeed > 6)
			{
				dropSpeed = 6;
			}

			dropTimer++;

			Collider2D c = Physics2D.OverlapCircle(drop.transform.position, 6, collisionMask);
			
			if (c != null)
			{
				if (c.gameObject.tag != "dog body")
				{
					dropTimer = 0;

					splashTimer = 1;

					// offset the drop
					drop.transform.Translate(new Vector2(0, -4));

					// Snaps the splash to its grid row while keeping its x, so it lines up with
					// the surface it hit.
					Vector2 pos = GameController.getGridSnapPosition(drop.transform.position.x, drop.transform.position.y);

					drop.transform.position = new Vector3(drop.transform.position.x, pos.y, 14);
				}

				// The sound plays on any overlap, including the dog's body, but only when this
				// bottle's level is the current one.
				if (transform.parent.GetComponent<Level>() == GameController.getCurrentLevel())
				{
					SoundManager.getInstance().playSound("drop", 0.75f, false);
				}
			}

			// Check the dog passed through the drop
			DogController dog = GameController.instance.dog;
			
			Vector2 pt = Vector2.zero;
			
			for (int i = 0; i < dog.bodyParts.Count; i++)
			{
				if (dog.bodyParts[i].collisionWithCircle(drop.transform.position, 6, ref pt))
				{
					drop.GetComponent<SpriteRenderer>().sortingLayerName = "dog 4 (head)";
					
					drop.GetComponent<SpriteRenderer>().sortingOrder = 1;

					dog.die(pt, false);
				}
			}
		}

		if (splashTimer > 0)
		{
			drop.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
			
			drop.GetComponent<SpriteRenderer>().sortingOrder = 0;

			drop.GetComponent<SpriteRenderer>().sprite = splashSprites[splashTimer - 1];
			
			splashTimer++;
			
			// Shows splash frames 0 to 42, so splashSprites needs at least 43 entries.
			if (splashTimer - 1 == 43)
			{
				splashTimer = 0;
				
				Particles.getSharedInstance().removeParticle(drop);
			}
		}
	}
}
