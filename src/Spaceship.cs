using UnityEngine;

public class Spaceship : MonoBehaviour {
	public Sprite[] sprites;
	private SpriteRenderer sr;
	private int timer = 0;
	// Use this for initialization
	void Start () {
		sr = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		timer++;
		// Shows sprites 0 and 1 in turn, switching every 4 fixed steps; needs at least two
		// sprites.
		sr.sprite = sprites[(timer/4)%2];
	}
}
