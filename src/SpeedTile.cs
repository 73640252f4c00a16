/*
 * Speeds up the dog on every frame it is inside a box around the tile, and plays a short light-up
 * animation.
 */
using UnityEngine;

public class SpeedTile : MonoBehaviour {
	public Sprite[] sprites;
	private int lightUpTimer = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		DogController dog = GameController.instance.dog;
		if(dog == null) return;
		if(dog.transform.position.x > transform.position.x - 6 && dog.transform.position.x < transform.position.x + 26 && dog.transform.position.y > transform.position.y - 26 && dog.transform.position.y < transform.position.y + 6) {
			lightUp();
			dog.speedUp();
		}
		// Frames 1 to 16 play one per frame, then frame 0 is restored, so sprites needs at least
		// 17 entries; staying on the tile keeps restarting at 1.
		if(sprites.Length > 0 && lightUpTimer > 0) {
			SpriteRenderer sr = GetComponent<Renderer>() as SpriteRenderer;
			sr.sprite = sprites[lightUpTimer];
			lightUpTimer++;
			if(lightUpTimer == 17) {
				lightUpTimer = 0;
				sr.sprite = sprites[0];
			}
		}
	}
	
	private void lightUp() {
		lightUpTimer = 1;
	}
}
