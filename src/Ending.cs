/*
 * Runs the ending sequence on a fixed-step tick counter. Start works out the percentage of gems
 * collected and switches to the intro music. FixedUpdate plays sounds at set ticks. At tick 720 it
 * shows the gem percentage and the toy total and reports the completion achievement. After tick
 * 740, holding tap fades back to the title screen.
 */
using UnityEngine;
public class Ending : MonoBehaviour
{
	public TransitionController transition;
	public SimpleButton tap;

	public GameObject percentageContainer;
	public TextComponent percent;
	public GameObject toysContainer;
	public TextComponent totalToys;

	private float fadingOpacity;
	private int runningTimer;
	private float percentGems;
	private void Start()
	{
		// The cast makes this a float division, so 45 of 60 gems gives 75. Any result over 100 is
		// capped.
		percentGems = (float)GameController.totalGemsCollected / GameController.totalGemsInGame * 100;
		if(percentGems > 100)
		{
			percentGems = 100;
		}
		Debug.Log("GEMS COLLECTED: " + percentGems + "%");
		SoundManager.getInstance().fadeOutMusic(0.0f, 0.15f);
		SoundManager.getInstance().playMusic("music_intro", 0.9f, 0.0f);
		GameServices.TrackScreenView("Ending");
		GameServices.TrackEvent("Game", "Complete", string.Empty);
	}
	private void FixedUpdate()
	{
		runningTimer++;
		// isDown is checked on each tick, so holding tap past tick 740 calls fadeIn on every tick
		// until the scene changes.
		if(tap.isDown() &&
		   runningTimer > 740)
		{
			transition.fadeIn("TitleScreen", true, false, 0.08f);
		}
		if(runningTimer == 350 ||
		  runningTimer == 410)
		{
			SoundManager.getInstance().playSound("crossbounce", 1.0f, false);
		}
		if(runningTimer == 490)
		{
			SoundManager.getInstance().playSound("blowup", 1.0f, false);
			SoundManager.getInstance().playSound("crusher splat", 0.75f, false);
		}
		if(runningTimer == 672)
		{
			SoundManager.getInstance().playSound("hand_clang", 0.8f, false);
			SoundManager.getInstance().playSound("key", 0.8f, false);
		}
		if(runningTimer == 720)
		{
			percentageContainer.SetActive(true);
			// The cast truncates, so 74.9 is shown as 74.
			percent.setStringValue(((int)percentGems).ToString());
			toysContainer.SetActive(true);
			totalToys.setStringValue(DogToyCollectible.getTotalCollectedToys().ToString());
			Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_COMPLETE_THE_GAME);
		}
	}
}
