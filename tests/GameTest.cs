using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the player afresh with an empty save file, builds scenes through stubs/Scenes and drives them with the
// host's own commands; what the game prints (sounds, stand-in calls) is kept in Output.
public abstract class GameTest : IDisposable
{
	private readonly StringWriter output = new StringWriter();
	private readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		PlayerPrefs.path = Path.GetTempFileName();
		PlayerPrefs.DeleteAll();
		Player.Reset();
		Player.errors.Clear();
		Scenes.Install();
		GameServices.ForceSignOut();
		GameServices.purchasesPaid = false;
		SharePopup.waitingForReward = false;
		UnityEngine.Advertisements.Advertisement.result = UnityEngine.Advertisements.ShowResult.Finished;
		Console.SetOut(output);
	}

	protected string Output { get { return output.ToString(); } }

	protected void Load(string scene)
	{
		Application.LoadLevel(scene);
		Player.Frame();
	}

	// Runs host commands, one a line.
	protected void Do(string commands)
	{
		foreach (string line in commands.Split('\n'))
		{
			string[] words = line.Trim().Split(' ', 2);
			Assert.True(Program.Run(words[0], words.Length > 1 ? words[1] : ""), line);
		}
	}

	// From the title screen into the game, as a player does.
	protected void StartGame()
	{
		Load("TitleScreen");
		Do("frames 200\ntap play\nframes 150");
		Assert.Equal("Game", Application.loadedLevelName);
	}

	protected static GameController Game { get { return GameController.instance; } }

	public void Dispose()
	{
		Console.SetOut(console);
		File.Delete(PlayerPrefs.path);
	}
}
