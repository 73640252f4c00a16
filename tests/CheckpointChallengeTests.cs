using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CheckpointChallengeTests : GameTest
{
	static object F(object o, string n) { return o.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o); }
	[Fact]
	public void Debug()
	{
		PlayerPrefs.SetInt("cp0", 2); PlayerPrefs.SetInt("cp1", 2); PlayerPrefs.SetInt("cp2", 2); PlayerPrefs.SetInt("last cp", 2);
		StartGame();
		Do("key up\nframes 150\ntap watch");
		for (int i = 0; i < 20; i++)
		{
			Do("frames 10");
			ChallengeController c = GameController.getCurrentChallenge();
			System.IO.File.AppendAllText("/tmp/j/log", "\n" + "ts " + Time.timeScale + " wait " + c.waitForPopupTimer + " gr " + F(c, "getReadyTimer") + " timeLeft " + F(c, "timeLeft") + " active " + c.gameObject.activeInHierarchy + " en " + c.enabled + " popup " + Game.ui.challengePopup.gameObject.activeInHierarchy + " dog " + Game.dog.state);
		}
		System.IO.File.AppendAllText("/tmp/j/log", Output);
		foreach (var e in Player.errors) System.IO.File.AppendAllText("/tmp/j/log", "\n" + e);
	}
}
