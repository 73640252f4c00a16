/*
 * Each test seeds saved values with Store when needed, starts from the title and taps through the
 * menus, then compares UI state, Time.timeScale, PlayerPrefs and Output. Shown turns a
 * TextComponent's active glyph sprites back into a string, so displayed numbers compare as text.
 * In gem counters the collected count follows "A" and the total follows "B", for example "A7B44".
 * The boss-fight constants are exact frame-by-frame key routes, so any change to speeds or the
 * boss level's layout breaks them.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Pause menu, level select, dog toys popup, the boss level and the ending.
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
				// The sprite name is parsed from its eighth character on as an index into this
				// string; index 10 is the space. A shorter name, a non-numeric tail or an index
				// above 14 throws and fails the test.
				s += "0123456789 ABCD"[int.Parse(g.GetComponent<SpriteRenderer>().sprite.name.Substring(7))];
			}
		}
		return s;
	}

	/// <summary>
	/// This works the same as in the checkpoint tests: alternating key and int value, written
	/// before StartGame.
	/// </summary>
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
		// The second cog tap and the escape key leave the menu open and do not open it again, so
		// "menu_open" is heard only once.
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
		// With "cp1" at 2, landing on level 1's pad activates its doghouse. An app pause while the
		// dog sits there leaves the menu shut.
		Store("cp1", 2);
		StartGame();
		Do("key right\nframes 230\nkey down\nframes 150\npause");
		Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
		Assert.False(Game.ui.pauseMenu.isOpen);
		// Once the dog has moved off the pad, the same pause opens the menu and freezes time.
		Do("key right\nframes 30\npause");
		Assert.True(Game.ui.pauseMenu.isOpen);
		Assert.Equal(0, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void PauseMenuTogglesAreSavedAndHomeGoesToTheTitle()
	{
		StartGame();
		// Each toggle is saved as 0 at once, and its button's up sprite switches to the off
		// sprite.
		Do("tap cog\ntap music\ntap sound");
		Assert.Equal(0, PlayerPrefs.GetInt("music enabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx enabled"));
		Assert.Same(Game.ui.pauseMenu.musicOffSprite, Game.ui.pauseMenu.musicButton.spriteUp);
		Assert.Same(Game.ui.pauseMenu.soundOffSprite, Game.ui.pauseMenu.soundButton.spriteUp);
		// This counts the plays so far, so that turning music back on can be shown to start the
		// game music exactly once more.
		int played = Regex.Matches(Output, "music_game").Count;
		Do("tap music");
		Assert.Equal(1, PlayerPrefs.GetInt("music enabled"));
		Assert.Equal(played + 1, Regex.Matches(Output, "music_game").Count);
		// Going home loads the title and puts timeScale back to 1, though the menu had frozen it.
		Do("tap home\nframes 150");
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	// Title, game, the dog moving over the ground of level 1, pause menu, level select, back.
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
		// The shown level number is the index plus one. Level 0 has 16 gems, so after 60 frames
		// this reads "A", the collected count, then "B16".
		Assert.Equal("A" + PlayerPrefs.GetInt("gems collected0") + "B16", Shown(select.gemNumber));
		Do("tap selectclose\nframes 30");
		Assert.False(select.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		// After closing, time runs again and the dog keeps moving past where it was.
		Assert.True(Game.dog.getHeadGridPosition().x > x);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void LevelSelectStopsBetweenReachableCheckpointsAndGoesOnlyToUnlockedOnes()
	{
		// Levels 1 to 3 are built around checkpoint 2, so 1 and 3 are seen (locked); the toy of level 2's challenge is found.
		Store("last cp", 2, "cp0", 2, "cp2", 2, "gems collected2", 5, "toy collected0", 1);
		StartGame();
		// The select starts on the current checkpoint, level index 2 shown as "2", so one right
		// tap shows "3".
		Do("tap cog\ntap levelselect\nframes 20\ntap right");
		LevelSelect select = Game.ui.levelSelect;
		Assert.Equal("3", Shown(select.levelNumber));
		// "3" is index 2, whose stored 5 gems out of 8 are shown.
		Assert.Equal("A5B8 D", Shown(select.gemNumber));
		Do("tap left");
		Assert.Equal("2", Shown(select.levelNumber));
		// Index 1 has no saved "cp1" and no gems; its go button is grey.
		Assert.Equal("A0B11", Shown(select.gemNumber));
		Assert.Same(select.upGreySprite, select.goButton.spriteUp);
		// A go on the grey button loads nothing, so "last cp" stays 2; the left taps then move the
		// select to "1".
		Do("tap go\nframes 100\ntap left\ntap left");
		Assert.Equal(2, PlayerPrefs.GetInt("last cp"));
		Assert.Equal("1", Shown(select.levelNumber));
		Assert.Same(select.upActiveSprite, select.goButton.spriteUp);
		// This keeps the current controller so the test can show that going to "1" rebuilds the
		// game with a new one.
		GameController before = Game;
		Do("tap go\nframes 100");
		Assert.NotSame(before, Game);
		// Going to index 0 saves it as the last checkpoint and starts there with time running.
		Assert.Equal(0, PlayerPrefs.GetInt("last cp"));
		Assert.Equal(0, GameController.currentLevelIndex);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void ACheckpointsGemTotalsCoverItsLevelsUpToTheNextCheckpoint()
	{
		// No checkpoint is seen on levels 1 to 3, so checkpoint 1 holds levels 0 to 3: 16 + 11 + 8 + 9 gems.
		Store("last cp", 5, "cp0", 2, "cp5", 2, "gems collected0", 3, "gems collected2", 4);
		StartGame();
		Do("tap cog\ntap levelselect\nframes 20\ntap left\ntap left");
		LevelSelect select = Game.ui.levelSelect;
		Assert.Equal("1", Shown(select.levelNumber));
		// The collected count adds the stored 3 on level 0 and 4 on level 2 to give 7; the total
		// is 44 as the comment above sums.
		Assert.Equal("A7B44", Shown(select.gemNumber));
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void EscapeClosesLevelSelectWithoutOpeningThePauseMenu()
	{
		StartGame();
		// Escape closes only the level select: the pause menu stays shut and time resumes.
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
		// All 15 toys are checked. Only toys 3 and 14 were stored, so they alone must show the
		// collected sprite at their index.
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

	// The boss fight, played with the keys from the last checkpoint. Each slice's reveal opens its doors and wakes a
	// cupcake; the dog pushes the cupcake's cherry bomb to the slice's heart and pulls back before it blows.
	private const string OverTheCakeToTheDoors = "key up\nframes 90\nkey right\nframes 250\nkey down\nframes 140";
	private const string BombDownThenAlongTheFloorToHeart0 = "key right\nframes 58\nkey up\nframes 120\nkey left\nframes 17\nkey down\nframes 70\n"
		+ "key right\nframes 14\nkey down\nframes 100\nkey left\nframes 150\nkey right\nframes 450";
	private const string AboveCupcake1 = "key right\nframes 24\nkey up\nframes 210";
	private const string BombDownThenLeftToCover2 = "key down\nframes 34\nkey up\nframes 40\nkey right\nframes 20\nkey down\nframes 120\n"
		+ "key up\nframes 18\nkey left\nframes 182\nkey right\nframes 700";
	// In the top slice: cupcake 0's bomb along row 7 past the yellow door, down onto the wafers, then over them to the hearts.
	private const string BombOverTheWafers = "key left\nframes 13\nkey down\nframes 48\nkey right\nframes 16\nkey down\nframes 11\nkey left\nframes 101\nkey right";
	private const string FirstBombOfTheTopSlice = "key left\nframes 33\nkey up\nframes 41\nkey left\nframes 53\nkey up\nframes 90\n" + BombOverTheWafers
		+ "\nframes 178\nkey down\nframes 240";
	private const string SecondBombOfTheTopSlice = "key right\nframes 52\nkey up\nframes 41\nkey left\nframes 53\nkey up\nframes 180\n" + BombOverTheWafers;

	[Fact]
	public void BossFightIsWonWithTheKeysAndTheEndingShowsGemPercentAndToys()
	{
		// Two toys are stored, 0 and 7, and the ending's toy count shows "2". The stored gem total
		// is what the ending's percentage of "50" is checked against.
		Store("last cp", 49, "cp49", 2, "has seen tutorial", 1, "total gems collected", 206, "toy collected0", 1, "toy collected7", 1);
		StartGame();
		Level level = GameController.getCurrentLevel();
		BossCake boss = level.bossCake;
		Assert.Equal(49, GameController.currentLevelIndex);
		Door green = level.doors.Find(d => d.colour == DoorButton.COLOUR.GREEN);
		Door pink = level.doors.Find(d => d.colour == DoorButton.COLOUR.PINK);
		Door yellow = level.doors.Find(d => d.colour == DoorButton.COLOUR.YELLOW);
		// Each door's shut height is kept, so "open" is tested as its local y rising above it and
		// "shut again" as equal to it.
		float greenShut = green.transform.localPosition.y, pinkShut = pink.transform.localPosition.y, yellowShut = yellow.transform.localPosition.y;
		Do(OverTheCakeToTheDoors);
		Assert.Contains("[audio] music_boss", Output);
		Assert.True(green.transform.localPosition.y > greenShut, "slice 0 opens the green door");
		// Slice 0 opens only the green door; pink stays at its shut height.
		Assert.Equal(pinkShut, pink.transform.localPosition.y);
		Do(BombDownThenAlongTheFloorToHeart0);
		Assert.False(boss.hearts[0].activeSelf);
		Do(AboveCupcake1);
		Assert.True(pink.transform.localPosition.y > pinkShut, "slice 1 opens the pink door");
		// Revealing slice 1 opens pink and brings green back to its shut height.
		Assert.Equal(greenShut, green.transform.localPosition.y);
		Do(BombDownThenLeftToCover2);
		Assert.False(boss.hearts[1].activeSelf);
		Assert.True(yellow.transform.localPosition.y > yellowShut, "slice 2 opens the yellow door");
		// Hearts 2 and 3 start covered by waffles.
		Assert.True(boss.heartCoveredByWaffle(2) && boss.heartCoveredByWaffle(3));
		Do(FirstBombOfTheTopSlice);
		// The first top-slice bomb only clears the waffles: both hearts stay active and are now
		// uncovered for the second bomb.
		Assert.True(boss.hearts[2].activeSelf && boss.hearts[3].activeSelf, "the covered hearts held");
		Assert.False(boss.heartCoveredByWaffle(2) || boss.heartCoveredByWaffle(3));
		Do(SecondBombOfTheTopSlice + "\nframes 700");
		Assert.Equal("Ending", Application.loadedLevelName);
		Ending ending = (Ending)Object.FindObjectOfType(typeof(Ending));
		// The first tap after the ending plays shows the percentage panel; the second tap returns
		// to the title.
		Do("frames 600\ntap tap\nframes 150");
		Assert.Equal("Ending", Application.loadedLevelName);
		Assert.True(ending.percentageContainer.activeSelf);
		Assert.Equal("50", Shown(ending.percent));
		Assert.Equal("2", Shown(ending.totalToys));
		Do("tap tap\nframes 150");
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Assert.Empty(Player.errors);
	}

	// A second bomb at heart 0 while its slice falls finds the heart gone and brings down no other slice.
	[Fact]
	public void ABombAtAHeartAlreadyDownLeavesTheNextSliceStanding()
	{
		Store("last cp", 49, "cp49", 2, "has seen tutorial", 1);
		StartGame();
		BossCake boss = GameController.getCurrentLevel().bossCake;
		Do(OverTheCakeToTheDoors);
		Vector2 heart0 = boss.hearts[0].transform.position;
		// checkForHits is called directly at heart 0's world position instead of with a bomb, so
		// the heart drops at once.
		boss.checkForHits(heart0);
		Assert.False(boss.hearts[0].activeSelf);
		Do("frames 140");
		// This second hit comes 140 frames later, while slice 0 is still falling; heart 0 is
		// already inactive.
		boss.checkForHits(heart0);
		Do("frames 200");
		// The same boss is still in place, and slice 1's stand and heart are both still active, so
		// the repeated hit brought down nothing more.
		Assert.Same(boss, GameController.getCurrentLevel().bossCake);
		Assert.True(boss.stands[1].activeSelf && boss.hearts[1].activeSelf);
		Assert.Empty(Player.errors);
	}
}
