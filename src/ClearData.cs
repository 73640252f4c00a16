/*
 * Shows a yes/no dialog that takes the place of the settings screen while it is open. On yes it
 * wipes the saved data but keeps the ads-removed flag. It then reloads the music and sfx switches,
 * restarts the intro music and refreshes the settings buttons.
 */
using UnityEngine;

public class ClearData : MonoBehaviour
{
	public SimpleButton yesButton;
	public SimpleButton noButton;
	public GameObject overlay;
	public Settings settings;
	private void Start()
	{
	}
	public void open()
	{
		gameObject.SetActive(true);
		settings.gameObject.SetActive(false);
	}
	public void close()
	{
		settings.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
	private void Update()
	{
		if(noButton.isPressed())
		{
			close();
		}
		if(yesButton.isPressed())
		{
			clearSaveData();
			// clearSaveData leaves only AdsRemoved in PlayerPrefs, so both keys are absent here
			// and each switch falls back to 1.
			if(PlayerPrefs.HasKey("music enabled") == false)
			{
				SoundManager.getInstance().musicEnabled = 1;
			}
			else
			{
				SoundManager.getInstance().musicEnabled = PlayerPrefs.GetInt("music enabled");
			}
			if(PlayerPrefs.HasKey("sfx enabled") == false)
			{
				SoundManager.getInstance().sfxEnabled = 1;
			}
			else
			{
				SoundManager.getInstance().sfxEnabled = PlayerPrefs.GetInt("sfx enabled");
			}
			SoundManager.getInstance().playMusic("music_intro", 0.9f, 0.0f);
			settings.updateButtons();
			SoundManager.getInstance().playSound("switch", 1, false);
			close();
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			close();
		}
	}
	public void clearSaveData()
	{
		string check = PlayerPrefs.GetString("AdsRemoved");
		PlayerPrefs.DeleteAll();
		// Only the exact string "true" is carried across the wipe; any other value is lost with
		// the rest.
		if(check == "true")
		{
			PlayerPrefs.SetString("AdsRemoved", "true");
			PlayerPrefs.Save();
		}
	}
}
