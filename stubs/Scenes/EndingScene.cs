// Stand-in for the "Ending" scene: the gem percentage and toy count that appear late in the sequence, and a full-screen
// tap button that goes back to the title.
using UnityEngine;

public static partial class Scenes
{
	private static void buildEnding()
	{
		Camera cam = beginScene();

		Ending ending = add<Ending>(obj("Ending", null, 0, 0));
		ending.transition = transition(cam.transform, true);
		ending.tap = button("tap", cam.transform, 0, 0, 2000, 2000);
		ending.percentageContainer = sprite("percentage", null, 0, 40, false);
		ending.percent = text("percent", ending.percentageContainer.transform, 0, 0);
		ending.toysContainer = sprite("toys", null, 0, -40, false);
		ending.totalToys = text("totalToys", ending.toysContainer.transform, 0, 0);

		endScene();
	}
}
