/*
 * Each test seeds saved progress with Store before StartGame, drives the dog with host commands,
 * then reads game state, PlayerPrefs values and the printed Output. The command constants below
 * are routes to particular pads, so they depend on the level layouts and on a dog that starts on
 * level 0's pad (or on the stored checkpoint's pad). Advertisement.result, set before a "watch" or
 * "watchad" tap, decides how the ad ends, and GameServices.purchasesPaid decides whether the
 * remove-ads purchase goes through. GameTest resets both to Finished and unpaid before every test.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Doghouse checkpoints, challenge stages, the extra buttons, the free-gems pad and achievements,
// with the rewarded-ad and remove-ads rules they rest on.
public class CheckpointChallengeTests : GameTest
{
	// Levels are counted from 0, as GameController.currentLevelIndex. From level 0's pad along the floor, collecting its
	// 16 gems, onto level 1's pad (its cells 1 and 2).
	private const string ToLevel1Pad = "key right\nframes 200\nkey down\nframes 100\nkey right\nframes 20\nkey down\nframes 100";
	// The same pad reached under the ceiling, past the gems.
	private const string ToLevel1PadUnderTheCeiling = "key up\nframes 100\nkey right\nframes 240\nkey down\nframes 150";
	// Off the pad and back onto it.
	private const string Reland = "key up\nframes 100\nkey down\nframes 150";

	/// <summary>
	/// Arguments alternate a string key and an int value, for example Store("cp1", 2). An odd count
	/// throws IndexOutOfRangeException at keysAndValues[i + 1], and a value that is not a boxed int
	/// fails the unboxing cast. It must run before StartGame so the level built from the saved
	/// checkpoint sees the values.
	/// </summary>
	private static void Store(params object[] keysAndValues)
	{
		for(int i = 0; i < keysAndValues.Length; i += 2)
		{
			PlayerPrefs.SetInt((string)keysAndValues[i], (int)keysAndValues[i + 1]);
		}
		PlayerPrefs.Save();
	}

	private static int Count(string text, string part)
	{
		// Escape makes part a literal, so the brackets in a text such as "[audio] finish" are not
		// read as a character class. The result counts non-overlapping occurrences.
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	[Fact]
	public void LandingOnALockedDoghouseOffersItForGemsAndPayingUnlocksIt()
	{
		StartGame();
		Do(ToLevel1Pad);
		Assert.Equal(1, GameController.currentLevelIndex);
		Assert.True(Game.ui.checkpoint.isOpen());
		// The 16 gems are level 0's, picked up along the floor on the way to the pad.
		Assert.Equal(16, Game.totalGems);
		Do("tap pay");
		Assert.False(Game.ui.checkpoint.isOpen());
		// Paying costs 10 gems: 16 becomes 6, both in memory and in the saved "total gems".
		Assert.Equal(6, Game.totalGems);
		Assert.Equal(6, PlayerPrefs.GetInt("total gems"));
		// "cp1" reads 1 for a doghouse that is seen but locked (the next test shows this) and 2
		// once it is unlocked. "last cp" becomes the pad's level index.
		Assert.Equal(2, PlayerPrefs.GetInt("cp1"));
		Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
		Assert.Contains("[audio] checkpoint_activate", Output);
		// The extra buttons are checked only after 30 more frames, once the popup has gone.
		Do("frames 30");
		Assert.True(Game.ui.extraButtons.isOpen());
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void ALockedDoghouseWithTooFewGemsOpensTheStoreAndOnlyAWatchedAdUnlocksIt()
	{
		StartGame();
		// This route passes the gems, so the total stays at 0, below the 10-gem price.
		Do(ToLevel1PadUnderTheCeiling);
		Assert.True(Game.ui.checkpoint.isOpen());
		Assert.Equal(0, Game.totalGems);
		// With too few gems, paying opens the store instead, and neither the gems nor "cp1"
		// change.
		Do("tap pay");
		Assert.True(Game.ui.store.gameObject.activeSelf);
		Assert.Equal(0, Game.totalGems);
		Assert.Equal(1, PlayerPrefs.GetInt("cp1"));
		Do("tap storeclose\ntap checkpointclose");
		Assert.False(Game.ui.checkpoint.isOpen());
		Assert.Equal(1, PlayerPrefs.GetInt("cp1"));
		// Closed while it still grows in, the popup opens again on the next landing.
		Do("key up\nframes 100\nkey down");
		// This steps one frame at a time, up to 150 frames, so the close tap lands on the first
		// frame the popup counts as open, while it is still growing in.
		for(int i = 0; i < 150 && !Game.ui.checkpoint.isOpen(); i++)
			Do("frames 1");
		Do("tap checkpointclose\nframes 30");
		Assert.False(Game.ui.checkpoint.isOpen());

		// A skipped or a failed ad closes the popup but unlocks nothing: "cp1" stays 1 and "last
		// cp" stays 0, level 0's pad.
		foreach(ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
		{
			// The "plays: " line in Output echoes this result by its enum name, which the Contains
			// check below relies on.
			Advertisement.result = result;
			Do(Reland);
			Assert.True(Game.ui.checkpoint.isOpen());
			Do("tap watchad\nframes 5");
			Assert.Contains("plays: " + result, Output);
			Assert.False(Game.ui.checkpoint.isOpen());
			Assert.Equal(1, PlayerPrefs.GetInt("cp1"));
			Assert.Equal(0, PlayerPrefs.GetInt("last cp"));
		}
		// Only a finished ad unlocks the doghouse, and it takes no gems: the total stays 0.
		Advertisement.result = ShowResult.Finished;
		Do(Reland + "\ntap watchad\nframes 5");
		Assert.Equal(2, PlayerPrefs.GetInt("cp1"));
		Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
		Assert.Equal(0, Game.totalGems);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void AnUnlockedDoghouseActivatesAndItsExtraButtonsSignInShareOfferRemoveAdsAndMoreGames()
	{
		// With "cp1" already at 2, landing on level 1's pad activates the doghouse without the pay
		// popup and still records "last cp".
		Store("cp1", 2);
		StartGame();
		Assert.False(Game.ui.extraButtons.isOpen());
		Do(ToLevel1Pad);
		Assert.False(Game.ui.checkpoint.isOpen());
		Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
		Assert.Equal(16, Game.totalGems);
		Assert.True(Game.ui.extraButtons.isOpen());

		// GameTest signs out before each test, so the first tap only signs in and the second one
		// opens the achievements screen.
		Do("tap achievements");
		Assert.Contains("[game services] signed in", Output);
		Assert.DoesNotContain("achievements screen", Output);
		Do("tap achievements");
		Assert.Contains("[game services] the achievements screen opens", Output);
		Do("tap share");
		// The shared text counts doghouses from 1, so level index 1 is doghouse 2.
		Assert.Contains("I've reached doghouse 2 ", Output);
		// purchasesPaid is false from GameTest, so the store answers unpaid and no "AdsRemoved"
		// key is written.
		Do("tap removeads");
		Assert.Contains("[purchase] remove ads: the store answers unpaid", Output);
		Assert.False(PlayerPrefs.HasKey("AdsRemoved"));
		Assert.False(AdsManager.instance.AreAdsRemoved());
		Do("tap moregames");
		Assert.Contains("[more games]", Output);
		Assert.Empty(Player.errors);
	}

	// Level 2 has a red pipe above its pad; its stage holds the exit pipe and the dog toy right above it.
	private void StartAtLevel2()
	{
		// Doghouses 0 to 2 are unlocked, level 2 is the last checkpoint and the tutorial flag is
		// set, so StartGame puts the dog on level 2's pad.
		Store("last cp", 2, "cp0", 2, "cp1", 2, "cp2", 2, "has seen tutorial", 1);
		StartGame();
	}

	[Fact]
	public void WatchingTheAdOpensTheChallengeAndReachingTheToyAccomplishesIt()
	{
		// Four toys found before: this one is the fifth.
		Store("toy collected1", 1, "toy collected2", 1, "toy collected3", 1, "toy collected4", 1);
		StartAtLevel2();
		// The bone on the pipe keeps the not-collected sprite until the toy is taken; the same
		// object is checked again after the challenge.
		BoneSymbolOnPipe bone = GameController.getCurrentLevel().boneSymbol;
		Assert.Same(bone.toyNotCollected, bone.GetComponent<SpriteRenderer>().sprite);
		// Going up into the red pipe enters the challenge and shows its popup with time frozen at
		// timeScale 0.
		Do("key up\nframes 150");
		Assert.True(GameController.inChallenge);
		Assert.Contains("[audio] music_challenge", Output);
		Assert.True(Game.ui.challengePopup.gameObject.activeSelf);
		Assert.Equal(0, Time.timeScale);
		// The ad result is Finished from GameTest. After the ad the popup closes and the pipe's
		// countdown shows; 30 frames later time runs again and the challenge timer appears.
		Do("tap watch\nframes 100");
		Assert.False(Game.ui.challengePopup.gameObject.activeSelf);
		Assert.True(GameController.getCurrentLevel().pipes[0].timerIsVisible());
		Do("frames 30");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Game.ui.challengeTimer.gameObject.activeSelf);
		Do("frames 100");
		Assert.Contains("[audio] finish", Output);
		// Finishing saves "v2_extra_1_easy" and "toy collected0". With toys 1 to 4 already stored,
		// that makes five, which reports SS_DD_COLLECT_5_TOYS.
		Assert.Equal(1, PlayerPrefs.GetInt("v2_extra_1_easy"));
		Assert.True(PlayerPrefs.HasKey("toy collected0"));
		Assert.Contains("achievement unlocked: SS_DD_COLLECT_5_TOYS", Output);
		Do("key down\nframes 200");
		Assert.False(GameController.inChallenge);
		Assert.Equal(2, GameController.currentLevelIndex);
		Assert.Same(bone.toyCollected, bone.GetComponent<SpriteRenderer>().sprite);
		// Only the text after the last "finish" is searched, so this proves game music started
		// again after the challenge, not just at the start.
		Assert.Contains("[audio] music_game", Output.Substring(Output.LastIndexOf("finish")));

		// Done: the next entry counts down at once.
		Do("key up\nframes 150");
		Assert.True(GameController.inChallenge);
		Assert.False(Game.ui.challengePopup.gameObject.activeSelf);
		Assert.True(GameController.getCurrentLevel().pipes[0].timerIsVisible());
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void LeavingTheChallengeBeforeItsToyOffersTheAdAgainAndRunningOutOfTimeKillsTheDog()
	{
		StartAtLevel2();
		// Watched, then back down the pipe once the countdown is over; not watched (skipped, failed); closed.
		foreach(string leave in new[] { "Finished", "Skipped", "Failed", "close" })
		{
			Do("key up\nframes 150");
			// The case name is the assertion message, so a failure shows which way of leaving
			// broke.
			Assert.True(Game.ui.challengePopup.gameObject.activeSelf, leave);
			if(leave == "close")
			{
				Do("tap challengeclose");
			}
			else
			{
				// This maps the case name onto the matching ShowResult, whose name then appears in
				// the "plays: " line.
				Advertisement.result = leave == "Finished" ? ShowResult.Finished : leave == "Skipped" ? ShowResult.Skipped : ShowResult.Failed;
				Do("tap watch");
				Assert.Contains("plays: " + leave, Output);
			}
			if(leave == "Finished")
			{
				// After a finished ad the 125-frame countdown is let run out, then the dog goes
				// back down the pipe. The other cases never start the countdown.
				Do("frames 125\nkey down");
			}
			// Whichever way it left, after 200 frames the dog must be idle outside the challenge
			// with time at full speed, ready for the next pass.
			Do("frames 200");
			Assert.False(Game.ui.challengePopup.gameObject.activeSelf, leave);
			Assert.False(GameController.inChallenge, leave);
			Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
			Assert.Equal(1, Time.timeScale);
		}
		// None of the four passes reached the toy, so completion was never saved.
		Assert.False(PlayerPrefs.HasKey("v2_extra_1_easy"));

		// Watched this time; the dog turns away from the toy and the time runs out.
		Advertisement.result = ShowResult.Finished;
		// key right turns the dog away from the toy after the countdown, and 1000 frames is long
		// enough for the challenge time to run out.
		Do("key up\nframes 150\ntap watch\nframes 125\nkey right\nframes 1000");
		Assert.Contains("[audio] timeout", Output);
		// A positive deadTimer shows the dog is dying from the timeout, and the toy was not
		// recorded.
		Assert.True(Game.dog.deadTimer > 0);
		Assert.False(PlayerPrefs.HasKey("toy collected0"));
		// After 300 more frames the dog is back on level 2, outside the challenge.
		Do("frames 300");
		Assert.False(GameController.inChallenge);
		Assert.Equal(2, GameController.currentLevelIndex);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void OnceAdsAreRemovedADoghouseUnlocksItselfAndTheChallengeSkipsItsPopup()
	{
		Store("last cp", 1, "cp0", 2, "cp1", 2, "has seen tutorial", 1);
		StartGame();
		// With purchasesPaid set, the remove-ads purchase succeeds. Reland puts the dog back on
		// level 1's pad so the extra buttons are there to tap.
		GameServices.purchasesPaid = true;
		Do(Reland + "\ntap removeads");
		Assert.True(AdsManager.instance.AreAdsRemoved());
		// "cp2" is not stored, so level 2's doghouse starts locked, yet landing there unlocks and
		// activates it with no popup.
		Do("key right\nframes 230\nkey down\nframes 150");
		Assert.Equal(2, GameController.currentLevelIndex);
		Assert.False(Game.ui.checkpoint.isOpen());
		Assert.Equal(2, PlayerPrefs.GetInt("cp2"));
		Assert.Equal(2, PlayerPrefs.GetInt("last cp"));
		// With ads removed, the challenge skips its popup and starts the countdown at once.
		Do("key up\nframes 150");
		Assert.True(GameController.inChallenge);
		Assert.False(Game.ui.challengePopup.gameObject.activeSelf);
		Assert.True(GameController.getCurrentLevel().pipes[0].timerIsVisible());
		Assert.Empty(Player.errors);
	}

	// Level 0 has the free-gems pad on cells 15 and 16 of its floor.
	private const string ToFreeGemsPad = "key right\nframes 125\nkey down\nframes 100";

	[Fact]
	public void SharingFromTheFreeGemsPadCreditsTheGemsWhenTheAppComesBack()
	{
		StartGame();
		Do(ToFreeGemsPad);
		Assert.True(Game.ui.sharePopup.isOpen());
		FreeGemsPad pad = GameController.getCurrentLevel().freeGemsPad;
		Assert.NotSame(pad.greyedOutSprite, pad.sign.GetComponent<SpriteRenderer>().sprite);
		int gems = Game.totalGems;
		// Opening the share sheet credits nothing yet.
		Do("tap sharegems");
		Assert.Contains("[share] the share sheet opens", Output);
		Assert.Equal(gems, Game.totalGems);
		// The 20 gems arrive when the app is paused, as on return from the share sheet. That pause
		// closes the share popup and does not open the pause menu.
		Do("pause");
		Assert.Equal(gems + 20, Game.totalGems);
		Assert.Equal(gems + 20, PlayerPrefs.GetInt("total gems"));
		Assert.False(Game.ui.sharePopup.isOpen());
		Assert.False(Game.ui.pauseMenu.isOpen);
		// The pad's sign switches to the greyed-out sprite two frames later.
		Do("frames 2");
		Assert.Same(pad.greyedOutSprite, pad.sign.GetComponent<SpriteRenderer>().sprite);
		Do(Reland);
		Assert.False(Game.ui.sharePopup.isOpen());
		// Not offered again.
		Load("Game");
		Assert.Null(GameController.getLevel(0).freeGemsPad);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void PassingDoghouseFiveReportsItsAchievementOnceThoughDoghouseSixPassesTheSameMark()
	{
		// Doghouses 1 to 4 reached, so level 4's is number 5 and level 5's number 6.
		Store("last cp", 3, "cp0", 2, "cp1", 2, "cp2", 2, "cp3", 2, "has seen tutorial", 1);
		StartGame();
		Do("key right\nframes 260\nkey down\nframes 150");
		Assert.Equal(4, GameController.currentLevelIndex);
		// Landing on level 4's pad, doghouse number 5, reports the achievement exactly once.
		Assert.Equal(1, Count(Output, "achievement unlocked: SS_DD_REACH_DOGHOUSE_5"));
		Do("key right\nframes 230\nkey down\nframes 150");
		Assert.Equal(5, GameController.currentLevelIndex);
		// The dog ends beyond level 5's pad, so it has passed doghouse 6, yet the count stays at 1
		// and the doghouse-10 achievement is not reported.
		Assert.True(Game.dog.transform.position.x > GameController.getCurrentLevel().dogHousePad.transform.position.x);
		Assert.Equal(1, Count(Output, "achievement unlocked: SS_DD_REACH_DOGHOUSE_5"));
		Assert.DoesNotContain("SS_DD_REACH_DOGHOUSE_10", Output);
		Assert.Empty(Player.errors);
	}
}
