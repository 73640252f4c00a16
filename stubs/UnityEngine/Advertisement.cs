// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): initialised and always ready; Show prints the ad and
// reports `result` (Finished unless a test sets another) to the callback at the end of the frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static ShowResult result = ShowResult.Finished;
		public static bool isInitialized { get { return true; } }
		public static bool IsReady(string placementId) { return true; }
		public static void Show(string placementId, ShowOptions options)
		{
			Console.WriteLine("[ad] video ad " + placementId + " plays: " + result);
			ShowResult r = result;
			Player.endOfFrame.Add(() => options.resultCallback(r));
		}
	}
}
