/*
 * Checks that starting from the title builds levels 0 and 1, idles the dog at level 0, plays game
 * music and logs a screen view.
 */
using UnityEngine;
using Xunit;

public class GameStartTests : GameTest
{
	[Fact]
	public void StartBuildsTheSavedCheckpointsLevelWithTheDogOnItsPad()
	{
		StartGame();
		Assert.NotNull(GameController.levels[0]);
		Assert.NotNull(GameController.levels[1]);
		Assert.Equal(0, GameController.currentLevelIndex);
		Assert.NotNull(Game.dog);
		Assert.Equal(DogController.STATE.IDLE, Game.dog.state);
		Assert.Contains("[audio] music_game", Output);
		Assert.Contains("screen view: Game: 1-4", Output);
		Assert.Empty(Player.errors);
	}
}
