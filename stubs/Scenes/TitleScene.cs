// Stand-in for the "TitleScreen" scene: the logo intro, play, settings cog, sign-in button, settings and clear-data
// panels, and the transition into the game.
using UnityEngine;

public static partial class Scenes
{
	// Title camera: orthographic size 106 (TitleScreen.Start), so the view is 212 tall. TitleScreen moves the cog and the
	// sign-in button to the top corners and the play button's collider to (about) (0, -44); the panels' buttons stay in
	// the band y 20..60, clear of them.
	private static void buildTitle()
	{
		Camera cam = beginScene();

		GameObject root = obj("TitleScreen", null, 0, 0);
		TitleScreen title = root.AddComponent<TitleScreen>();
		title.cog = button("cog", null, 143, 90, 30, 30);
		title.googlePlusButton = button("signin", null, -139, 91, 30, 30);
		title.playButton = button("play", null, 70, -30, 80, 40);
		title.anim = add<GAF.Core.GAFMovieClip>(sprite("logo", null, 0, 30));
		title.startGraph = sprite("start", null, 0, -44);
		title.darkenBackground = sprite("darken", null, 0, 0);
		title.transition = transition(cam.transform, true);
		title.soundManager = SoundManager.getInstance();

		title.ui = add<UIController>(obj("ui", null, 0, 0));
		Settings settings = add<Settings>(obj("settings", title.ui.transform, 0, 0));
		settings.musicButton = button("music", settings.transform, -75, 40, 36, 36);
		settings.soundButton = button("sound", settings.transform, -25, 40, 36, 36);
		settings.clearDataButton = button("cleardata", settings.transform, 25, 40, 36, 36);
		settings.backButton = button("back", settings.transform, 75, 40, 36, 36);
		title.settings = settings;

		ClearData clearData = add<ClearData>(obj("clearData", title.ui.transform, 0, 0, false));
		clearData.overlay = sprite("overlay", clearData.transform, 0, 0);
		clearData.yesButton = button("yes", clearData.transform, -40, 40, 36, 36);
		clearData.noButton = button("no", clearData.transform, 40, 40, 36, 36);
		clearData.settings = settings;
		settings.clearData = clearData;

		endScene();
	}
}
