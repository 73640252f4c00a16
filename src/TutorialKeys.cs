/*
 * Cycles through eight sprites, each shown for 30 fixed steps, and asks the transition to remove
 * its logo at step 10. After deactivate() it fades out over 10 steps: alpha 0.9 at closeTimer 1,
 * then it disables itself at 10.
 */
using UnityEngine;

public class TutorialKeys : MonoBehaviour {
	private SpriteRenderer sr;
	public Sprite[] sprites;
	private int timer;
	private int closeTimer;

	private void Start(){
		sr = GetComponent<Renderer>() as SpriteRenderer;
		gameObject.SetActive(false);
	}
	
	private void FixedUpdate(){
		int timeIndex = timer / 30;
		sr.sprite = sprites[timeIndex % 8];

		timer ++;
		if (timer == 10){
			GameController.instance.transition.remove();
		}

		// *** Closing ***
		if (closeTimer > 0){
			float opacity = 1f - closeTimer / 10f;
			if (opacity <= 0f){
				gameObject.SetActive(false);
				return;
			}
			sr.color = new Color(1f, 1f, 1f, opacity);
			closeTimer += 1;
		}
	}

	public void deactivate(){
		if (closeTimer == 0){
			closeTimer = 1;
		}
	}
}
