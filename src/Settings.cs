using UnityEngine;

/// <summary>
/// Title-screen settings panel: music and sound toggles (applied and saved at once), the clear-data
/// prompt and Back. ClearData takes the panel's place while it shows, so isOpen is false then.
/// </summary>
public class Settings : MonoBehaviour
{
	public SimpleButton musicButton;
	public SimpleButton soundButton;
	public SimpleButton clearDataButton;
	public SimpleButton backButton;
	public ClearData clearData;

	public Sprite musicOnSprite;
	public Sprite musicOffSprite;
	public Sprite soundOnSprite;
	public Sprite soundOffSprite;

	private void Update()
	{
		if(musicButton.isPressed())
		{
			toggleMusic("music_intro");
			updateButtons();
		}
		if(soundButton.isPressed())
		{
			toggleSound();
			updateButtons();
		}
		if(clearDataButton.isPressed())
		{
			clearData.open();
		}
		if(backButton.isPressed())
		{
			close();
		}
	}
	public void open()
	{
		gameObject.SetActive(true);
		updateButtons();
		SoundManager.getInstance().playSound("menu_open", 0.7f, false);
	}
	public void close()
	{
		gameObject.SetActive(false);
	}
	public bool isOpen()
	{
		return gameObject.activeInHierarchy;
	}
	public void updateButtons()
	{
		setToggle(musicButton, SoundManager.getInstance().musicEnabled == 1, musicOnSprite, musicOffSprite);
		setToggle(soundButton, SoundManager.getInstance().sfxEnabled == 1, soundOnSprite, soundOffSprite);
	}
	/// <summary>
	/// Shows a toggle's state; the sprite stays the same while it is held.
	/// </summary>
	public static void setToggle(SimpleButton button, bool on, Sprite onSprite, Sprite offSprite)
	{
		button.spriteUp = on ? onSprite : offSprite;
		button.spriteDown = button.spriteUp;
		button.updateGraph();
	}
	/// <summary>
	/// Switches music off, or back on with musicName, and saves the choice. The music is stopped
	/// before it is disabled, since stopMusic does nothing once it is.
	/// </summary>
	public static void toggleMusic(string musicName)
	{
		SoundManager sm = SoundManager.getInstance();
		if(sm.musicEnabled == 1)
		{
			sm.stopMusic();
			sm.musicEnabled = 0;
		}
		else
		{
			sm.musicEnabled = 1;
			sm.playMusic(musicName, 0.9f, 0.0f);
		}
		PlayerPrefs.SetInt("music enabled", sm.musicEnabled);
		PlayerPrefs.Save();
		sm.playSound("switch", 1, false);
	}
	/// <summary>
	/// Switches sound effects off or on and saves the choice; the click is heard only when on.
	/// </summary>
	public static void toggleSound()
	{
		SoundManager sm = SoundManager.getInstance();
		sm.sfxEnabled = 1 - sm.sfxEnabled;
		PlayerPrefs.SetInt("sfx enabled", sm.sfxEnabled);
		PlayerPrefs.Save();
		sm.playSound("switch", 1, false);
	}
}
