/*
 * Keeps a parallax band of 100 star particles around the camera. Start scatters them up to 240
 * units either side of the camera and 30 to 310 units below the challenge object, which must be
 * assigned first. customUpdate shifts each star by 1/36 of the camera's x movement since the last
 * call, opposite to it, and wraps any that get more than 240 units away to the other side.
 */
using UnityEngine;

public class StarField : MonoBehaviour {
	public struct STAR_FIELD_PARTICLE {
		public GameObject go;
		public Vector3 localPos;
		public int index;

	};
	private const int TOTAL_STARS = 100;
	STAR_FIELD_PARTICLE[] stars = new STAR_FIELD_PARTICLE[TOTAL_STARS];
	Vector3 cameraLast;
	public ChallengeController challenge;
	
	public void Start () {
		for(int i = 0; i < TOTAL_STARS; i++) {
			int index = UnityEngine.Random.Range(0,4);
			STAR_FIELD_PARTICLE star = new STAR_FIELD_PARTICLE();
			star.localPos = new Vector3(UnityEngine.Random.Range(-240f,240f),UnityEngine.Random.Range(challenge.transform.position.y - 310,(challenge.transform.position.y - 30)),50);
			star.go = Particles.getSharedInstance().addParticle(Particles.getSharedInstance().starFieldParticles, index, star.localPos + new Vector3(Camera.main.transform.position.x,0,0), null);
			star.index = index;
			stars[i] = star;
		}
		cameraLast = Camera.main.transform.position;
	}

	public void customUpdate(bool automove)	{
		float diff = Camera.main.transform.position.x - cameraLast.x;
		for(int i = 0; i < TOTAL_STARS; i++) {
			
			if(stars[i].go == null) continue;
			if(automove){
				// In automove each star also drifts left by .36 times its index plus 1 per call;
				// with a still camera, index 3 moves 1.44 units.
				stars[i].go.transform.localPosition += new Vector3((-diff / 36 - .36f) * (stars[i].index + 1), 0, 0);
			}else{
				stars[i].go.transform.localPosition += new Vector3(-diff/36,0,0);
			}
			
			float xdiff = stars[i].go.transform.position.x - Camera.main.transform.position.x;
			if(xdiff < -240) {
				// Wrapping keeps the overshoot: an xdiff of -250 puts the star at camera x + 230
				// with a new random height.
				stars[i].go.transform.position = new Vector3(Camera.main.transform.position.x + 240 * 2 + xdiff, UnityEngine.Random.Range(challenge.transform.position.y - 310,(challenge.transform.position.y - 30)),50);
			}else if (xdiff > 240) {
				stars[i].go.transform.position = new Vector3(Camera.main.transform.position.x - 240 * 2 + xdiff, UnityEngine.Random.Range(challenge.transform.position.y - 310,(challenge.transform.position.y - 30)),50);
			}
		}
		cameraLast = Camera.main.transform.position;
	}
	
	public void removeAllStars()
	{
		for(int i = 0; i < TOTAL_STARS; i++) {
			if(stars[i].go == null) continue;
			stars[i].go.SetActive(false);
		}
	}
}
