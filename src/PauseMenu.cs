using UnityEngine;

/// <summary>
/// In-game pause menu: opening pauses the game. Level select and dog toys close the menu and ask
/// UIController to open their popup a few frames later; the game stays paused until that popup
/// closes.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	public SimpleButton resumeButton;
	public SimpleButton levelSelectButton;
	public SimpleButton dogToysButton;
	public SimpleButton musicButton;
	public SimpleButton soundButton;
	public SimpleButton homeButton;

	public Sprite musicOnSprite;
	public Sprite musicOffSprite;
	public Sprite soundOnSprite;
	public Sprite soundOffSprite;

	public bool isOpen;

	private void Start()
	{
		close();
	}
	private void Update()
	{
		if(resumeButton.isPressed())
		{
			close();
			GameController.instance.unpauseGame();
		}
		if(levelSelectButton.isPressed())
		{
			close();
			GameController.instance.ui.openLevelSelectTimer = 1;
		}
		if(dogToysButton.isPressed())
		{
			close();
			GameController.instance.ui.openDogToyPopupTimer = 1;
		}
		if(musicButton.isPressed())
		{
			Settings.toggleMusic(SoundManager.getInstance().lastMusicAsked);
			updateButtons();
		}
		if(soundButton.isPressed())
		{
			Settings.toggleSound();
			updateButtons();
		}
		if(homeButton.isPressed())
		{
			// Time stays stopped; the title screen's transition restarts it.
			close();
			GameController.instance.transition.fadeIn(TransitionController.TITLE, true, false, 0.08f);
		}
	}
	/// <summary>
	/// Called from the cog, Escape and the app losing focus; does nothing while already open.
	/// </summary>
	public void open()
	{
		if(isOpen)
		{
			return;
		}
		isOpen = true;
		gameObject.SetActive(true);
		GameController.instance.ui.darkBackground.SetActive(true);
		updateButtons();
		GameController.instance.pauseGame();
		SoundManager.getInstance().playSound("menu_open", 0.7f, false);
	}
	private void close()
	{
		isOpen = false;
		gameObject.SetActive(false);
		GameController.instance.ui.darkBackground.SetActive(false);
	}
	private void updateButtons()
	{
		Settings.setToggle(musicButton, SoundManager.getInstance().musicEnabled == 1, musicOnSprite, musicOffSprite);
		Settings.setToggle(soundButton, SoundManager.getInstance().sfxEnabled == 1, soundOnSprite, soundOffSprite);
	}
}
