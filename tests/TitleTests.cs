/*
 * Loads the title screen, lets its intro run, checks the intro's sounds and music, then taps play
 * and expects the Game scene with no errors.
 */
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	[Fact]
	public void IntroRunsThenPlayFadesIntoTheGame()
	{
		Load("TitleScreen");
		Do("frames 200");
		Assert.Contains("[audio] knife_out", Output);
		Assert.Contains("[audio] blowup", Output);
		Assert.Contains("[audio] music_intro", Output);
		// The 150 frames after the tap let the scene change finish before the loaded scene's name
		// is checked.
		Do("tap play\nframes 150");
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Empty(Player.errors);
	}
}
