/*
 * Runs a collectible dog toy inside a challenge level: it bobs and sparkles until the dog enters
 * it, plays a collect animation, then hides itself. Collection is stored per toy index in
 * PlayerPrefs, and the static helpers read and count those keys. A toy that was collected earlier
 * is shown as a ghost by init, and it can still be collected again.
 */
using UnityEngine;

public class DogToyCollectible : Tile {

	public Sprite ghostSprite;
	public Sprite[] glowSprites;
	public Sprite[] collectSprites;
	public GameObject toy;
	public GameObject glow;

	private int timer = 0;
	private int collectTimer = 0;
	private float starParticleAngle;

	public int toyIndex;
	private bool isGhost = false;

	public override void Start () {
		// Moves half a tile right and half a tile down, then registers itself as the parent
		// ChallengeController's toy.
		transform.position += new Vector3(round(Tile.TILE_RESOLUTION / 2), -round(Tile.TILE_RESOLUTION / 2), 0);
		ChallengeController challenge = transform.parent.GetComponent<ChallengeController>();
		challenge.dogToy = this;
	}

	public void init (int index) {
		toyIndex = index;
		if (getToyCollected(toyIndex)) {
			switchToyToGhost();
		}
	}

	void FixedUpdate () {
		timer ++;

		// if toy is not collected
		if (collectTimer == 0) {
			// The glow cycles 6 frames every 12 ticks; toy and glow bob one unit up and down with
			// cos(timer/7), with the glow one unit further back in z.
			glow.GetComponent<SpriteRenderer>().sprite = glowSprites[timer/2%6];
			toy.transform.localPosition = new Vector3(0, Mathf.Cos(timer/7f), 0);
			glow.transform.localPosition = new Vector3(0, Mathf.Cos(timer/7f), 1);
			// star particle
			if (timer%6 ==0 && isGhost==false) {
				// Each star turns the angle 30 degrees, so 12 stars (72 ticks) go round once; each
				// starts 20 units from the centre and moves outward at 3.6.
				starParticleAngle -=30;
				Vector2 direction = new Vector2(Mathf.Cos(starParticleAngle * Mathf.PI / 180), Mathf.Sin(starParticleAngle * Mathf.PI / 180));
				Vector3 posGlobal = transform.position + new Vector3(direction.x * 20, direction.y * 20, 0.5f);
				GameObject particle = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().starParticles, 0, posGlobal , null);
				if (particle!=null) {
					particle.GetComponent<AnimatedParticle>().reset();
					particle.GetComponent<AnimatedParticle>().setLinearVelocity(direction * 3.6f);
				}
			}
		}
		// if toy is being collected
		else {
			// Counters 1 to 24 show frames 0 to 11; at 25 the index reaches 12 and the object is
			// deactivated, so collectSprites needs 12 frames.
			toy.GetComponent<SpriteRenderer>().sprite = collectSprites[(collectTimer-1)/2];
			collectTimer++;
			if ((collectTimer-1)/2 == 12) {
				gameObject.SetActive(false);
			}
		}
	}

	public override void onEnter () {
		// The count is taken before collectToy records this toy, so 14 means this one makes 15, 9
		// makes 10 and 4 makes 5; challengeAccomplished runs even for a ghost.
		if (collectTimer == 0 && GameController.instance.dog.deadTimer == 0) {
			collectTimer = 1;
			glow.SetActive(false);
			if (getToyCollected(toyIndex) == false){
				if (getTotalCollectedToys() == 14) {
					GameServices.TrackEvent("Game", "Collected all toys", "");
				}
				else if (getTotalCollectedToys() == 9) {
					GameServices.TrackEvent("Game", "Collected 10 toys", "");
				}
				else if (getTotalCollectedToys() == 4) {
					GameServices.TrackEvent("Game", "Collected 5 toys", "");
				}
			}
			collectToy(toyIndex);
			GameController.getCurrentLevel().gameObject.GetComponent<ChallengeController>().challengeAccomplished();
		}
	}

	public void switchToyToGhost () {
		// Resetting collectTimer lets the ghost bob and be collected again; isGhost only
		// suppresses the star particles.
		gameObject.SetActive(true);
		toy.GetComponent<SpriteRenderer>().sprite = ghostSprite;
		glow.SetActive(false);
		collectTimer = 0;
		isGhost = true;
	}

	public static GameObject getToyPrefabFromLevel (int buildIndex) {
		// find toy type
		int index = GameController.levelParameters[buildIndex].indexToy;
		return GameController.instance.dogToys_prefabs[index];
	}
	
	public static bool getToyCollected (int index) 
	{
		// Only the presence of the key counts, not its value.
		return PlayerPrefs.HasKey("toy collected"+index);
	}
	
	public static void collectToy (int index) 
	{
		if (getToyCollected(index) == false) {
			PlayerPrefs.SetInt("toy collected"+index,1);
			PlayerPrefs.Save();
		}
	}

	public static int getTotalCollectedToys ()
	{
		int count = 0;
		// Only indices 0 to 14 are counted, so the most this returns is 15.
		for (int index=0 ; index < 15 ; index++) {
			if ( getToyCollected(index) ) {
				count ++;
			}
		}
		return count;
	}
}
