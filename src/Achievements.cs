using System.Collections.Generic;

/// <summary>
/// Achievements, each sent to the game services once per run: several are reported again every
/// step while their condition holds.
/// </summary>
public static class Achievements
{
	public enum ACHIEVEMENTS
	{
		SS_DD_REACH_DOGHOUSE_5,
		SS_DD_REACH_DOGHOUSE_10,
		SS_DD_REACH_DOGHOUSE_20,
		SS_DD_REACH_DOGHOUSE_30,
		SS_DD_REACH_DOGHOUSE_40,
		SS_DD_REACH_DOGHOUSE_50,
		SS_DD_UNLOCK_ALL_DOGHOUSES,
		SS_DD_COMPLETE_THE_GAME,
		SS_DD_COLLECT_5_TOYS,
		SS_DD_COLLECT_10_TOYS,
		SS_DD_COLLECT_15_TOYS,
		SS_DD_SNIFF_YOUR_BUTT,
		SS_DD_AVOID_3_JELLIES,
		SS_DD_MAKE_40_TURNS,
		SS_DD_SPIRAL,
		SS_DD_CLOSE_BOMB,
		SS_DD_DESTROY_ALL_WAFER_IN_SPECIFIC_LEVEL,
		SS_DD_THOROUGH_JOB,
		SS_DD_EAT_ALL_POISON_CREAM_IN_SPECIFIC_LEVEL,
		SS_DD_EAT_POISON_CREAM_FACE
	}
	private static HashSet<ACHIEVEMENTS> reported = new HashSet<ACHIEVEMENTS>();

	public static void report(ACHIEVEMENTS a)
	{
		if(reported.Add(a))
		{
			GameServices.ReportAchievement(a.ToString());
		}
	}
}
