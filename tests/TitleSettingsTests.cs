using UnityEngine;
using Xunit;

public class TitleSettingsTests : GameTest
{
	private string since(int mark)
	{
		return Output.Substring(mark);
	}

	private static bool shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	// The cog opens settings; the toggles apply at once and are saved; Back closes.
	[Fact]
	public void SettingsTogglesAreSavedAndBackCloses()
	{
		Load("TitleScreen");
		Do("frames 200\ntap cog");
		Assert.True(shown("settings"));
		Assert.Contains("[audio] menu_open", Output);
		Do("tap music");
		Assert.True(PlayerPrefs.HasKey("music enabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("music enabled"));
		int mark = Output.Length;
		Do("tap music\ntap sound");
		Assert.Contains("[audio] music_intro", since(mark));
		Assert.Equal(1, PlayerPrefs.GetInt("music enabled"));
		Assert.True(PlayerPrefs.HasKey("sfx enabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx enabled"));
		Do("tap back");
		Assert.False(shown("settings"));
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void ClearDataYesWipesProgressKeepsAdsRemovedAndTurnsSoundBackOn()
	{
		PlayerPrefs.SetInt("total gems", 40);
		PlayerPrefs.SetInt("last cp", 3);
		PlayerPrefs.SetString("AdsRemoved", "true");
		PlayerPrefs.SetInt("music enabled", 0);
		PlayerPrefs.SetInt("sfx enabled", 0);
		Load("TitleScreen");
		Do("frames 200\ntap cog\ntap cleardata");
		Assert.True(shown("clearData"));
		Assert.False(shown("settings"));
		int mark = Output.Length;
		Do("tap yes");
		Assert.False(PlayerPrefs.HasKey("total gems"));
		Assert.False(PlayerPrefs.HasKey("last cp"));
		Assert.Equal("true", PlayerPrefs.GetString("AdsRemoved"));
		Assert.Contains("[audio] music_intro", since(mark));
		Assert.Contains("[audio] switch", since(mark));
		Assert.False(shown("clearData"));
		Assert.True(shown("settings"));
		Assert.Empty(Player.errors);
	}

	// "no" and Back on the prompt both return to settings, wipe nothing and do not quit.
	[Fact]
	public void ClearDataNoOrBackChangesNothing()
	{
		PlayerPrefs.SetInt("total gems", 40);
		Load("TitleScreen");
		Do("frames 200\ntap cog\ntap cleardata\ntap no");
		Assert.True(shown("settings"));
		Assert.False(shown("clearData"));
		Do("tap cleardata\nkey escape");
		Assert.True(shown("settings"));
		Assert.False(shown("clearData"));
		Assert.Equal(40, PlayerPrefs.GetInt("total gems"));
		Assert.False(Player.quit);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void OpenSettingsBlockPlayAndBack()
	{
		Load("TitleScreen");
		Do("frames 200\ntap cog\ntap play\nkey escape\nframes 150");
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.DoesNotContain("[exit dialog]", Output);
		Assert.False(Player.quit);
		Assert.True(shown("settings"));
		Assert.Empty(Player.errors);
	}

	// The sign-in button signs in, then out (either order, the stand-in's state outlives a test); Back asks and quits.
	[Fact]
	public void SignInButtonTogglesAndBackQuits()
	{
		Load("TitleScreen");
		Do("frames 200\ntap signin\ntap signin");
		Assert.Contains("[game services] signed in", Output);
		Assert.Contains("[game services] signed out", Output);
		Do("key escape");
		Assert.Contains("[exit dialog]", Output);
		Assert.True(Player.quit);
		Assert.Empty(Player.errors);
	}

	// Sound and music turned off in the settings stay silent into the game, here the boss level; music turned back on
	// once the fight has begun plays the boss music.
	[Fact]
	public void SoundAndMusicOffSilenceTheGame()
	{
		PlayerPrefs.SetInt("last cp", 49);
		PlayerPrefs.SetInt("cp49", 2);
		PlayerPrefs.SetInt("has seen tutorial", 1);
		Load("TitleScreen");
		// A name missing from the tables plays nothing.
		SoundManager.getInstance().playSound("no such sound");
		SoundManager.getInstance().stopSound("no such sound");
		Assert.False(SoundManager.getInstance().playMusic("no such music"));
		Do("frames 200\ntap cog\ntap sound\ntap music\ntap back");
		int mark = Output.Length;
		Do("tap play\nframes 150");
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.DoesNotContain("[audio]", since(mark));
		Do("key right\nframes 120\ntap cog\ntap music");
		Assert.Contains("[audio] music_boss", since(mark));
		Assert.Empty(Player.errors);
	}

	// Choices saved in an earlier run silence the title's intro from the start.
	[Fact]
	public void SavedSoundChoicesApplyAtStart()
	{
		PlayerPrefs.SetInt("music enabled", 0);
		PlayerPrefs.SetInt("sfx enabled", 0);
		Load("TitleScreen");
		Do("frames 200\ntap cog");
		Assert.DoesNotContain("[audio]", Output);
		Assert.Empty(Player.errors);
	}
}
