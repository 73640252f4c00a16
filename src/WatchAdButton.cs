/*
 * Shows this button or its greyed-out copy depending on whether the Unity Ads rewarded placement
 * is ready. When pressed, it plays that placement and reports the result to an AdListener found in
 * the scene.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class WatchAdButton : MonoBehaviour {
	public GameObject watchGreyedOut;
	private string placementId = "rewardedVideoZone";

	private static System.Action<ShowResult> bk;

	public void setState(){
		if (Advertisement.isInitialized && Advertisement.IsReady(placementId)){
			watchGreyedOut.SetActive(false);
			gameObject.SetActive(true);
		}else{
			watchGreyedOut.SetActive(true);
			gameObject.SetActive(false);
		}
	}

	public void onPressed(){
		if (Advertisement.isInitialized){
			if (Advertisement.IsReady(placementId)){
				Advertisement.Show(placementId, new ShowOptions(){
					resultCallback = result =>
					{
						// A finished video counts as watched; skipped and failed both report it as
						// not watched.
						AdListener listener = (AdListener)FindObjectOfType(typeof(AdListener));
						switch (result){
							case ShowResult.Finished:
						 		listener.VideoWatched();
						 		break;
						 	case ShowResult.Skipped:
						   		listener.VideoNotWatched();
						   		break;
						 	case ShowResult.Failed:
						   		listener.VideoNotWatched();
						   		break;
						}
					}
				});
			}
		}
	}
}
