using System.Linq;
using UnityEngine;
using Xunit;

// Playing a level: steering, level streaming, gems, hazards and death, the tutorial, and the
// level data of every level and challenge stage.
public class PlayTests : GameTest
{
	// One step to the right, about ten cells: stretch right, then down onto the floor, which the head grabs and the legs
	// follow. Three of them take the dog from level 1's pad into level 2 without landing on a pad on the way.
	private const string StepRight = "key right\nframes 90\nkey down\nframes 60";

	// Starts the game at a checkpoint, saved the way the game stores it.
	private void StartAt(int checkpoint)
	{
		PlayerPrefs.SetInt("last cp", checkpoint);
		PlayerPrefs.SetInt("cp" + checkpoint, 2);
		PlayerPrefs.SetInt("has seen tutorial", 1);
		StartGame();
	}

	private static Vector2 Head { get { return Game.dog.getHeadGridPosition(); } }

	// What a text in the sprite number font shows, read back from its glyphs.
	private static string Shown(TextComponent text)
	{
		string s = "";
		foreach(Transform glyph in text.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf))
			s += "0123456789 ABCD"[System.Array.IndexOf(text.glyphs, glyph.GetComponent<SpriteRenderer>().sprite)];
		return s;
	}

	[Fact]
	public void KeysAndSwipesStretchTheDogWhichGrabsTheFloorPullsItsLegsInAndTheCameraFollows()
	{
		StartGame();
		float startX = Game.dog.getHeadPosition().x, cameraX = Camera.main.transform.position.x;
		Do("key right\nframes 20");
		Assert.Equal(DogController.STATE.EXTENDING, Game.dog.state);
		Assert.Equal(DogController.DIRECTION.RIGHT, Game.dog.bodyParts.Last().direction);
		Do("frames 70\nkey down\nframes 10");
		Assert.Equal(DogController.STATE.LEGS_RETRACTING, Game.dog.state);
		Do("frames 50");
		Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
		Assert.Single(Game.dog.bodyParts);
		Assert.Contains("[audio] grab", Output);
		Assert.Contains("[audio] flip", Output);
		float afterKeys = Game.dog.getHeadPosition().x;
		Assert.True(afterKeys > startX + 150, "the dog moved right along the floor");
		Do("swipe right\nframes 90\nswipe down\nframes 60");
		Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
		Assert.True(Game.dog.getHeadPosition().x > afterKeys + 150, "swipes steer as the keys do");
		Assert.True(Camera.main.transform.position.x > cameraX, "the camera follows the dog");
		Assert.InRange(Camera.main.transform.position.x - Game.dog.getHeadPosition().x, -5, 5);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void MetalStopsTheHeadWithoutAGripAndAReverseKeyPullsItBack()
	{
		// Level 2 has a metal tile in its ceiling, ten cells right of the pad.
		StartAt(1);
		Vector2 start = Head;
		Do("key right\nframes 75\nkey up\nframes 90");
		Assert.Contains("[audio] no_shake", Output);
		Assert.DoesNotContain("[audio] grab", Output);
		Vector2 blocked = Head;
		Do("frames 30");
		Assert.Equal(DogController.STATE.EXTENDING, Game.dog.state);
		Assert.Equal(blocked, Head);
		Do("key down\nframes 200");
		Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
		Assert.Equal(start, Head);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void APipeTakesTheHeadToItsLinkedEndAndTheDogLandsThere()
	{
		// Level 5 links the pipe at cells 8-9 of its ceiling with the one at cells 16-17.
		StartAt(4);
		Level level = GameController.getCurrentLevel();
		Do("key right\nframes 65\nkey up\nframes 90");
		Assert.Contains("[audio] pipe_enter", Output);
		Assert.Equal(1, Game.dog.nPipes);
		Assert.Equal(DogController.DIRECTION.DOWN, Game.dog.bodyParts.Last().direction);
		Do("frames 150");
		Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
		float x = Game.dog.getHeadPosition().x - level.transform.position.x;
		Assert.InRange(x, 16 * 20, 18 * 20);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void WalkingRightFromLevelOneEntersLevelTwoAndBuildsTheOneAfter()
	{
		// The README's walk: three steps of StepRight from a new game.
		StartGame();
		Assert.Null(GameController.levels[2]);
		Do(StepRight + "\n" + StepRight + "\n" + StepRight);
		Assert.Equal(1, GameController.currentLevelIndex);
		Assert.Equal("v2_level_metal_1", GameController.getCurrentLevel().name);
		Level next = GameController.getLevel(2);
		Assert.NotNull(next);
		Assert.True(next.gameObject.activeSelf);
		Assert.NotNull(next.challengeLevel);
		Assert.False(next.building, "the next level is built over the following frames");
		Assert.Equal(GameController.getLevel(1).transform.position.x + 24 * 20, next.transform.position.x);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void WalkingBackBuildsTheLevelBeforeAndHidesTheFarOneWhichShowsAgainOnTheWayForward()
	{
		// Starting at level 5 builds levels 4 to 6, laid from x 0; levels 3 and 6 have challenge stages.
		StartAt(4);
		Assert.Null(GameController.levels[2]);
		Do("key left\nframes 90\nkey down\nframes 60");
		Assert.Equal(3, GameController.currentLevelIndex);
		Level before = GameController.getLevel(2);
		Assert.Equal(-24 * 20, before.transform.position.x);
		Assert.Equal(-24 * 20, before.challengeLevel.transform.position.x);
		Assert.True(before.gameObject.activeSelf);
		Level far = GameController.getLevel(5);
		Assert.False(far.gameObject.activeSelf);
		Assert.False(far.challengeLevel.gameObject.activeSelf);
		Do(StepRight);
		Assert.Equal(4, GameController.currentLevelIndex);
		Assert.True(far.gameObject.activeSelf);
		Assert.True(far.challengeLevel.gameObject.activeSelf);
		Assert.False(before.gameObject.activeSelf);
		Assert.False(before.challengeLevel.gameObject.activeSelf);
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void GemsAreTakenOnceSavedPerCellAndNotBackAfterARestart()
	{
		// Level 1 holds three big gems and then a small one on the dog's way: 16 in all.
		StartGame();
		Do("key right\nframes 60\nkey down\nframes 60");
		Assert.Equal(10, Game.totalGems);
		Do("key right\nframes 45\nkey down\nframes 100");
		Assert.Equal(16, Game.totalGems);
		Assert.Equal("16", Shown(Game.ui.gemCount));
		Assert.Equal(1, PlayerPrefs.GetInt("L0X6Y11"));
		Assert.Equal(1, PlayerPrefs.GetInt("L0X12Y11"));
		Assert.Equal(16, PlayerPrefs.GetInt("gems collected0"));
		Assert.Equal(16, PlayerPrefs.GetInt("total gems"));
		Assert.Equal(16, PlayerPrefs.GetInt("total gems collected"));

		StartGame();
		Assert.DoesNotContain(GameController.levels[0].transform.Cast<Transform>(), t => t.GetComponent<Gem>() != null);
		Assert.Equal(16, Game.gemsCollectedInLevels[0]);
		Assert.Equal("16", Shown(Game.ui.gemCount));
		Do(StepRight + "\n" + StepRight);
		Assert.Equal(16, Game.totalGems);
		Assert.Empty(Player.errors);
	}

	// Level 23 has a mine hanging in its air, eight cells right of the pad.
	private const string StretchIntoTheMine = "key right\nframes 75\nkey up\nframes 60";

	[Fact]
	public void TheDogDiesOnAMineAndTheSceneRestartsAtTheLastCheckpoint()
	{
		StartAt(22);
		GameController first = Game;
		Vector2 start = Head;
		Do(StretchIntoTheMine);
		Assert.True(Game.dog.deadTimer > 0);
		Assert.Contains("[audio] hit", Output);
		GameObject mine = GameController.getCurrentLevel().mines[0];
		Assert.InRange(Vector2.Distance(Game.impact.transform.position, mine.transform.position), 0, 30);
		Do("frames 300");
		Assert.Contains("[audio] blowup", Output);
		Assert.NotSame(first, Game);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(22, GameController.currentLevelIndex);
		Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
		Assert.Equal(0, Game.dog.deadTimer);
		Assert.Equal(start, Head);
		Assert.Empty(Player.errors);
	}

	// The sky wraps its end image round to the other end as it drifts; the three images always show neighbouring sprites.
	[Fact]
	public void TheSkyKeepsItsSpritesInOrderWhicheverWayItWraps()
	{
		StartGame();
		Background sky = Game.skyBackground;
		// A fast drift to the right wraps the right image round to the left a few times; a drift back wraps them the other way.
		sky.speed = 40;
		Do("frames 40");
		sky.speed = -40;
		for(int frame = 0; frame < 40; frame++)
		{
			Do("frames 1");
			int[] shown = sky.imgs.OrderBy(i => i.transform.position.x)
				.Select(i => System.Array.IndexOf(sky.sprites, i.GetComponent<SpriteRenderer>().sprite)).ToArray();
			Assert.Equal((shown[0] + 1) % sky.sprites.Length, shown[1]);
			Assert.Equal((shown[1] + 1) % sky.sprites.Length, shown[2]);
		}
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void PaintSplatsOfTheSlicerOnLevel25GoBackToTheirPoolSoItNeverRunsOut()
	{
		// The slicer lays a splat every sixth step and throws blobs that splat on the walls.
		StartAt(24);
		Do("frames 2000");
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void DeathsBringAnInterstitialEveryFewRestartsButNoneOnceAdsAreRemoved()
	{
		const string ad = "[ads] an interstitial ad is shown";
		StartAt(22);
		int deaths = 0;
		while(!Output.Contains(ad) && deaths < 4)
		{
			Do(StretchIntoTheMine + "\nframes 300");
			deaths++;
		}
		Assert.Contains(ad, Output);
		int shown = Output.Length;
		PlayerPrefs.SetString("AdsRemoved", "true");
		for(int i = 0; i < 4; i++)
			Do(StretchIntoTheMine + "\nframes 300");
		Assert.Equal(22, GameController.currentLevelIndex);
		Assert.DoesNotContain(ad, Output.Substring(shown));
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void TheFirstGameShowsTheSwipeHintUntilTheSwipeAfterTheFirstAndThenSavesThatItWasSeen()
	{
		StartGame();
		GameObject hint = Game.ui.tutorial.gameObject;
		Do("frames 60");
		Assert.True(hint.activeInHierarchy);
		Assert.False(Game.ui.extraButtons.isOpen());
		// A swipe down is no first swipe; the first other one is only noted.
		Do("swipe down\nframes 20\nswipe right\nframes 20");
		Assert.True(hint.activeInHierarchy);
		Assert.Equal(0, PlayerPrefs.GetInt("has seen tutorial"));
		Do("swipe down\nframes 20");
		Assert.False(hint.activeInHierarchy);
		Assert.Equal(1, PlayerPrefs.GetInt("has seen tutorial"));

		StartGame();
		Do("frames 60");
		Assert.False(Game.ui.tutorial.gameObject.activeInHierarchy);
		Assert.True(Game.ui.extraButtons.isOpen());
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void EveryLevelAndChallengeStageBuildsFromItsFileWithTheGemsOfTheGamesTable()
	{
		// Each start builds the checkpoint's level, its neighbours and their challenge stages.
		int gems = 0;
		for(int start = 1; start < 50; start += 3)
		{
			PlayerPrefs.SetInt("last cp", start);
			Load("Game");
			for(int i = start - 1; i <= start + 1 && i < 50; i++)
			{
				GameController.LevelParameter p = GameController.levelParameters[i];
				Level level = GameController.getLevel(i);
				Assert.Equal(p.name, level.name);
				Assert.Equal(Game.getTotalGemsInLevel(i), level.totalGemsInLevel);
				gems += level.totalGemsInLevel;
				Assert.Equal(p.challenge, level.challengeLevel == null ? null : level.challengeLevel.name);
				foreach(Level built in new[] { level, level.challengeLevel }.Where(l => l != null))
				{
					// Every tile makes one object in its level, besides the borders the game adds and the cream cells
					// a cream group hands to the level.
					int objects = built.transform.Cast<Transform>().Count(t => !t.name.StartsWith("tile top border")
						&& t.GetComponent<CreamTile>() == null && t.GetComponent<CreamBorderTile>() == null);
					Assert.False(built.building);
					Assert.True(built.tiles.Count == objects, built.name + ": " + built.tiles.Count + " tiles, " + objects + " objects");
				}
			}
		}
		Assert.Equal(GameController.totalGemsInGame, gems);
		Assert.Empty(Player.errors);
	}
}
