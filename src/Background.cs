/*
 * Scrolls a strip of three images with parallax and steady drift, moving whichever image leaves
 * one edge to the other end and giving it the next sprite in sequence. offset grows by speed every
 * frame and jumps by one image width on each move, so the strip's position stays continuous.
 * Optional vertical waving and a tint that fades in are applied on top.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	public GameObject[] imgs;
	public Sprite[] sprites;
	public float size = 320;
	public float speed = 0.12f;
	public float offset;
	public float paralax=0.5f;

	public bool waving;

	float expandedWidth;
	/// <summary>
	/// currentRightSprite is the sprite index on the rightmost image; indexLeft and indexRight say
	/// which of imgs is at each end.
	/// </summary>
	int currentRightSprite = 0;
	int indexLeft=0;
	int indexRight=2;

	float dif=0;
	float yPos=0;

	public bool useColourShader;
	public Color tintColour;
	public float tintIntensity;

	// Use this for initialization
	void Start () {

		for (int i=0; i<imgs.Length; i++) {
			imgs[i].SetActive(true);		
		}
		// Visible width from camera size and screen ratio, widened by 1.34.
		float expandedHeight = 1.34f * GlobalSettings.cameraZoomNormalSize * 2;
		expandedWidth = expandedHeight * GlobalSettings.screenRatio;
		currentRightSprite = sprites.Length - 2;
		yPos = transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {

		float currCamPos = -Camera.main.transform.position.x * paralax;
		offset += speed;
		float xPos = currCamPos + offset;
		
		//scrolling to the left
		if(xPos+size/2 +size +size < expandedWidth/2){
			currentRightSprite ++;
			currentRightSprite %= sprites.Length;
			
			imgs[indexLeft].GetComponent<SpriteRenderer>().sprite = sprites[currentRightSprite];
			// The left image jumps three widths right, all three shift back one width and offset
			// grows by size, so the shift is balanced.
			imgs[indexLeft].transform.position+=new Vector3(size * 3,0,0);
			imgs[0].transform.position+=new Vector3(-size,0,0);
			imgs[1].transform.position+=new Vector3(-size,0,0);
			imgs[2].transform.position+=new Vector3(-size,0,0);

			offset += size;
			xPos = currCamPos + offset;
			
			indexLeft++;
			indexLeft %=3;
			indexRight++;
			indexRight %=3;
			
		}
		//scrolling to the right
		else if(xPos-size/2  > -expandedWidth/2){
			currentRightSprite --;
			if(currentRightSprite < 0){
				currentRightSprite = sprites.Length-1;
			}

			// currentRightSprite now belongs to the new rightmost image, so the image moved to the
			// left takes the sprite two before it.
			imgs[indexRight].GetComponent<SpriteRenderer>().sprite = sprites[(currentRightSprite + sprites.Length - 2) % sprites.Length];
			imgs[indexRight].transform.position+=new Vector3(-size * 3,0,0);
			imgs[0].transform.position+=new Vector3(size,0,0);
			imgs[1].transform.position+=new Vector3(size,0,0);
			imgs[2].transform.position+=new Vector3(size,0,0);
			
			offset -= size;
			xPos = currCamPos + offset;
			
			indexLeft--;
			if(indexLeft <0){
				indexLeft =2;
			}
			indexRight--;
			if(indexRight <0){
				indexRight =2;
			}
			
		}
		float adjustedYPos = yPos;
		if (waving) {
			if (adjustedYPos < 0) {
				// Bobs ±2 units with a period of about 157 timer ticks; strips below zero use cos
				// and those above use sin, a quarter cycle apart.
				adjustedYPos += Mathf.Cos (GameController.instance.timer / 25.0f) * 2;
			} else {
				adjustedYPos += Mathf.Sin (GameController.instance.timer / 25.0f) * 2;
			}
		}
		transform.position = new Vector3 (xPos + Camera.main.transform.position.x, adjustedYPos, transform.position.z);	

		if (useColourShader) {
			// Rises 0.03 per frame, reaching 1 in 34 frames; setTintShader gives all three images
			// one shared material, so setting it on imgs[0] tints them all.
			tintIntensity +=  0.03f;
			if(tintIntensity>1) {tintIntensity = 1;}
			imgs[0].GetComponent<SpriteRenderer>().sharedMaterial.SetFloat("_Intensity",tintIntensity);
		}
	}

	public void setTintShader(Color tint){
		useColourShader = true;
		tintColour = tint;
		for (int i=0; i<3; i++) {
			imgs[i].GetComponent<SpriteRenderer>().sharedMaterial=GameController.instance.customTintWithIntensityMaterial;		
		}
		imgs[0].GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color",tint);	
		imgs[0].GetComponent<SpriteRenderer>().sharedMaterial.SetFloat("_Intensity",0.0f);
	}
}
