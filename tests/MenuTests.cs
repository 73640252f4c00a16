using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Pause menu, level select, dog toys popup, the boss level and the ending (J10, J12, J13, J17).
public class MenuTests : GameTest
{
	// What a TextComponent shows: its active glyphs, each a blank sprite named after its index in the number font.
	private static string Shown(TextComponent t)
	{
		string s = "";
		for(int i = 0; i < t.transform.childCount; i++)
		{
			GameObject g = t.transform.GetChild(i).gameObject;
			if(g.activeSelf)
			{
				s += "0123456789 ABCD"[int.Parse(g.GetComponent<SpriteRenderer>().sprite.name.Substring(7))];
			}
		}
		return s;
	}

	private static void Store(params object[] keysAndValues)
	{
		for(int i = 0; i < keysAndValues.Length; i += 2)
		{
			PlayerPrefs.SetInt((string)keysAndValues[i], (int)keysAndValues[i + 1]);
		}
		PlayerPrefs.Save();
	}

	[Fact]
	public void PauseMenuOpensOncePausesAndResumes()
	{
		StartGame();
		Do("tap cog\ntap cog\nkey escape");
		Assert.True(Game.ui.pauseMenu.isOpen);
		Assert.Equal(0, Time.timeScale);
		Assert.Single(Regex.Matches(Output, "menu_open"));
		Do("tap resume");
		Assert.False(Game.ui.pauseMenu.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void AppPauseOpensTheMenuOnlyOnceTheDogHasLeftItsPad()
	{
		Store("cp1", 2);
		StartGame();
		Do("key right\nframes 230\nkey down\nframes 150\npause");
		Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
		Assert.False(Game.ui.pauseMenu.isOpen);
		Do("key right\nframes 30\npause");
		Assert.True(Game.ui.pauseMenu.isOpen);
		Assert.Equal(0, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void PauseMenuTogglesAreSavedAndHomeGoesToTheTitle()
	{
		StartGame();
		Do("tap cog\ntap music\ntap sound");
		Assert.Equal(0, PlayerPrefs.GetInt("music enabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx enabled"));
		Assert.Same(Game.ui.pauseMenu.musicOffSprite, Game.ui.pauseMenu.musicButton.spriteUp);
		Assert.Same(Game.ui.pauseMenu.soundOffSprite, Game.ui.pauseMenu.soundButton.spriteUp);
		int played = Regex.Matches(Output, "music_game").Count;
		Do("tap music");
		Assert.Equal(1, PlayerPrefs.GetInt("music enabled"));
		Assert.Equal(played + 1, Regex.Matches(Output, "music_game").Count);
		Do("tap home\nframes 150");
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	// Issue 5's walk: title, game, the dog moving over the ground of level 1, pause menu, level select, back.
	[Fact]
	public void LevelSelectOpensFromThePauseMenuAndCloseResumes()
	{
		StartGame();
		Do("key right\nframes 60");
		float x = Game.dog.getHeadGridPosition().x;
		Assert.True(x > 2);
		Do("tap cog\ntap levelselect\nframes 30");
		LevelSelect select = Game.ui.levelSelect;
		Assert.True(select.gameObject.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("1", Shown(select.levelNumber));
		Assert.Equal("A" + PlayerPrefs.GetInt("gems collected0") + "B16", Shown(select.gemNumber));
		Do("tap selectclose\nframes 30");
		Assert.False(select.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Game.dog.getHeadGridPosition().x > x);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void LevelSelectStopsBetweenReachableCheckpointsAndGoesOnlyToUnlockedOnes()
	{
		// Levels 1 to 3 are built around checkpoint 2, so 1 and 3 are seen (locked); the toy of level 2's challenge is found.
		Store("last cp", 2, "cp0", 2, "cp2", 2, "gems collected2", 5, "toy collected0", 1);
		StartGame();
		Do("tap cog\ntap levelselect\nframes 20\ntap right");
		LevelSelect select = Game.ui.levelSelect;
		Assert.Equal("3", Shown(select.levelNumber));
		Assert.Equal("A5B8 D", Shown(select.gemNumber));
		Do("tap left");
		Assert.Equal("2", Shown(select.levelNumber));
		Assert.Equal("A0B11", Shown(select.gemNumber));
		Assert.Same(select.upGreySprite, select.goButton.spriteUp);
		Do("tap go\nframes 100\ntap left\ntap left");
		Assert.Equal(2, PlayerPrefs.GetInt("last cp"));
		Assert.Equal("1", Shown(select.levelNumber));
		Assert.Same(select.upActiveSprite, select.goButton.spriteUp);
		GameController before = Game;
		Do("tap go\nframes 100");
		Assert.NotSame(before, Game);
		Assert.Equal(0, PlayerPrefs.GetInt("last cp"));
		Assert.Equal(0, GameController.currentLevelIndex);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void EscapeClosesLevelSelectWithoutOpeningThePauseMenu()
	{
		StartGame();
		Do("tap cog\ntap levelselect\nframes 20\nkey escape");
		Assert.False(Game.ui.levelSelect.gameObject.activeSelf);
		Assert.False(Game.ui.pauseMenu.isOpen);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void DogToysPopupShowsWhichToysAreFoundAndCloseResumes()
	{
		Store("toy collected3", 1, "toy collected14", 1);
		StartGame();
		Do("tap cog\ntap dogtoys\nframes 20");
		DogToysPopup popup = Game.ui.dogToysPopup;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(0, Time.timeScale);
		for(int i = 0; i < 15; i++)
		{
			Sprite[] shown = i == 3 || i == 14 ? popup.collectedSprites : popup.notCollectedSprites;
			Assert.Same(shown[i], popup.toys[i].GetComponent<SpriteRenderer>().sprite);
		}
		Do("tap toysclose");
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void BossFightStartsOnTheLastCheckpointAndTheEndingShowsGemPercentAndToys()
	{
		Store("last cp", 49, "cp49", 2, "total gems collected", 200, "toy collected0", 1, "toy collected7", 1);
		StartGame();
		Assert.Equal(49, GameController.currentLevelIndex);
		Assert.NotNull(GameController.getLevel(49).bossCake);
		Do("key right\nframes 60");
		Assert.True(Game.cameraPanForBoss);
		Assert.Contains("[audio] music_boss", Output);
		Assert.Equal(206, PlayerPrefs.GetInt("total gems collected"));
		// What BossCake does once the top slice has fallen.
		Game.transition.fadeIn("Ending", true, false, 0.08f);
		Do("frames 100");
		Assert.Equal("Ending", Application.loadedLevelName);
		Ending ending = (Ending)Object.FindObjectOfType(typeof(Ending));
		Do("frames 600\ntap tap\nframes 150");
		Assert.Equal("Ending", Application.loadedLevelName);
		Assert.True(ending.percentageContainer.activeSelf);
		Assert.Equal("50", Shown(ending.percent));
		Assert.Equal("2", Shown(ending.totalToys));
		Do("tap tap\nframes 150");
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.Empty(Player.errors);
	}
}
