/*
 * Slides a three-part dog banner across the screen as a cover. open() places it at x = -500 and
 * stops game time; Update then moves it 30 per frame until it reaches 0. close() moves it onward
 * from 0 until it passes 580, then disables it. Movement runs in Update, which keeps running while
 * Time.timeScale is 0.
 */
using UnityEngine;

public class UIDog : MonoBehaviour {
	public GameObject butt;
	public GameObject torso;
	public GameObject face;

	private int openTimer = 0;
	private int closeTimer = 0;

	private bool easing = false;

	public bool isOpen = false;

	private void Start () {
		transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);

		Vector3 scale = torso.transform.localScale;
		// The torso stretches to the screen width in pixels, and the face and butt sit past its
		// right and left ends by fixed offsets.
		scale.x = GlobalSettings.screenWidthInPixels * 1f;
		torso.transform.localScale = scale;

		face.transform.localPosition = new Vector3(GlobalSettings.screenWidthInPixels * 1.0f / 2f + 130.5f, face.transform.localPosition.y, face.transform.localPosition.z);
		butt.transform.localPosition = new Vector3(-GlobalSettings.screenWidthInPixels * 1.0f / 2f - 102.5f, face.transform.localPosition.y, butt.transform.localPosition.z);
	}

	public void open(){
		// Ignored while an opening slide is under way. isOpen becomes true at once, before the
		// slide finishes.
		if (openTimer == 0){
			easing = easing;
			openTimer = 1;
			closeTimer = 0;
			isOpen = true;
			gameObject.SetActive(true);
			transform.localPosition = new Vector3(-500, transform.localPosition.y, transform.localPosition.z);

			Time.timeScale = 0;

			if (face.activeInHierarchy){
				SoundManager.getInstance().playSound("transition", 0.4f, false);
			}
		}
	}

	public void close(){
		if (closeTimer == 0){
			closeTimer = 1;
			openTimer = 0;
			transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);

			// Game time resumes only if no level-select or dog-toy popup is waiting to open.
			// Outside the game it always resumes.
			if (GameController.instance){
				if (GameController.instance.ui.openLevelSelectTimer == 0 &&
					GameController.instance.ui.openDogToyPopupTimer == 0){
					Time.timeScale = 1;
				}
			}else{
				Time.timeScale = 1;
			}
		}
	}

	private void Update () {
		if (openTimer > 0){
			openTimer += 1;
			isOpen = true;
			transform.Translate (new Vector2 (30, 0));
			if (transform.localPosition.x > 0){
				transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
				openTimer = 0;
				isOpen = true;
			}
		}else if (closeTimer > 0){
			isOpen = false;
			closeTimer += 1;
			transform.Translate(new Vector2(30f, 0));
			if (transform.localPosition.x > 580f){
				closeTimer = 0;
				gameObject.SetActive(false);
			}
		}
	}

	public void setVisible(bool v){
		butt.SetActive(v);
		torso.SetActive(v);
		face.SetActive(v);
	}
}
