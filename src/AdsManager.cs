using UnityEngine;

/// <summary>
/// The game scene's ad pacing: an interstitial is shown on a restart once every few deaths, never
/// after the "remove ads" purchase.
/// </summary>
public class AdsManager : MonoBehaviour
{
	public static AdsManager instance;
	private const string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
	private const int DEATHS_PER_AD = 4;
	// Static, because the scene (and this object with it) is rebuilt on every restart.
	private static int deathsSinceAd;

	private void Awake()
	{
		instance = this;
	}
	public bool AreAdsRemoved()
	{
		return PlayerPrefs.GetString("AdsRemoved") == "true";
	}
	public void LoadAd()
	{
		if(!AreAdsRemoved())
		{
			GameServices.LoadAd(adUnitId);
		}
	}
	public void EndOfGame()
	{
		deathsSinceAd++;
	}
	public void RestartPressed()
	{
		if(!AreAdsRemoved() && deathsSinceAd >= DEATHS_PER_AD)
		{
			deathsSinceAd = 0;
			GameServices.ShowInterstitial();
		}
	}
}
