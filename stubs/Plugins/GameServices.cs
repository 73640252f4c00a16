// Stand-in for the platform plug-in behind GameServices: analytics, the interstitial ad SDK, game-services sign-in and
// achievements, the share sheet, the exit dialog and in-app purchases. Each call prints one line saying what a user would
// see (for analytics, what would be sent); the two queries polled every frame (IsAdDisplayed, IsPlayerSignedIn) print
// nothing. Ads close at once, sign-in always succeeds, the exit dialog answers yes, purchases answer unpaid.
using System;
using UnityEngine;

public static class GameServices
{
	// Set only by a test: the store then answers "paid" for the remove-ads purchase.
	public static bool purchasesPaid;
	private static bool signedIn;

	public static void TrackScreenView(string screenName)
	{
		Console.WriteLine("[analytics] screen view: " + screenName);
	}
	public static void TrackEvent(string category, string action, string label)
	{
		Console.WriteLine("[analytics] event: " + category + " / " + action + " / " + label);
	}
	public static void LoadAd(string adUnitId)
	{
		Console.WriteLine("[ads] interstitial loaded (" + adUnitId + ")");
	}
	public static void ShowInterstitial()
	{
		Console.WriteLine("[ads] an interstitial ad is shown, then closed");
	}
	public static bool IsAdDisplayed()
	{
		return false;
	}
	public static bool IsPlayerSignedIn()
	{
		return signedIn;
	}
	public static void SignIn()
	{
		signedIn = true;
		Console.WriteLine("[game services] signed in");
	}
	public static void ForceSignOut()
	{
		signedIn = false;
		Console.WriteLine("[game services] signed out");
	}
	public static void ShowAchievements()
	{
		Console.WriteLine("[game services] the achievements screen opens");
	}
	public static void ReportAchievement(string id)
	{
		Console.WriteLine("[game services] achievement unlocked: " + id);
	}
	public static void ShowExitConfirm()
	{
		Console.WriteLine("[exit dialog] Quit the game? -> yes");
		// The native dialog answers through UnitySendMessage to the title screen's object.
		GameObject.Find("TitleScreen").SendMessage("Quit", "yes");
	}
	public static void SocialShareWithScreenshot(string kind, string message)
	{
		Console.WriteLine("[share] the share sheet opens with a screenshot (" + kind + "): " + message);
	}
	public static void RemoveAdsInApp()
	{
		if(purchasesPaid)
		{
			PlayerPrefs.SetString("AdsRemoved", "true");
			PlayerPrefs.Save();
			Console.WriteLine("[purchase] remove ads: paid, ads removed");
		}
		else
		{
			Console.WriteLine("[purchase] remove ads: the store answers unpaid, nothing changes");
		}
	}
	public static void BuyInApp(string product)
	{
		Console.WriteLine("[purchase] " + product + ": the store answers unpaid, nothing changes");
	}
}
