/*
 * Animates a flame emitter on the same 280-tick cycle as Flame, idle before step 70 and burning
 * after it.
 */
using UnityEngine;

public class FlameBox : MonoBehaviour {

	private const int FLAME_TIMER = 140;
	// the flame is hidden to the player 'time - time below'
	public Sprite[] sprites;
	private SpriteRenderer sr;
	public GameObject ignition;
	public Level level;

	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		sr = gameObject.GetComponent<Renderer>() as SpriteRenderer;
		ignition.SetActive(false);
	}
	
	void FixedUpdate () {
		int timer = (GameController.instance.timer/2) % FLAME_TIMER;
		if (timer<70) {
			sr.sprite = sprites[0];
		}
		else {
			int litTick = timer - 70;
			if (litTick < 2) {
				if (litTick == 0 && level==GameController.getCurrentLevel()) {
					SoundManager.getInstance().playSound("flame", 0.8f, false);
				}
				sr.sprite = sprites[litTick+1];
				ignition.SetActive(true);
				// Ignition is shown only at step 70, that is two ticks, and the sound plays only
				// on the current level.
				if (timer==71) {
					ignition.SetActive(false);
				}
			}
			else {
				sr.sprite = sprites[litTick%2 + 3];
			}
		}
	}
}
