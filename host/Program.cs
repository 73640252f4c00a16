// The start: loads "TitleScreen" and runs the commands typed on standard input, one a line (frames N, key DIR|escape,
// swipe DIR, tap NAME, pause, quit), printing a status line after each.
using System;
using UnityEngine;

/// <summary>
/// Drives the game from text: Main installs the scenes, loads the title and gives it two frames,
/// then hands each input line to Run, which turns the command into simulated keys or touches and
/// advances frames so the game reacts before Status prints its line. Status reads GameController's
/// static and instance fields and lists which popup types exist. The loop ends when Player.quit
/// turns true or standard input closes.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scenes.Install();
		Application.LoadLevel("TitleScreen");
		Player.Frames(2);
		Console.WriteLine(Status());
		string line;
		while (!Player.quit && (line = Console.ReadLine()) != null)
		{
			// At most two parts, so a tap name may contain spaces; a blank line gives "" and is
			// skipped.
			string[] words = line.Trim().Split(' ', 2);
			if (words[0] == "")
				continue;
			string arg = words.Length > 1 ? words[1].Trim() : "";
			if (!Run(words[0], arg))
				Console.WriteLine("unknown command: " + line + " (frames N, key up|down|left|right|escape, swipe up|down|left|right, tap NAME, pause, quit)");
			else
				Console.WriteLine(Status());
		}
	}

	public static bool Run(string command, string arg)
	{
		switch (command)
		{
		case "frames":
			// int.Parse throws on a missing or non-numeric count, and the exception leaves Main.
			Player.Frames(int.Parse(arg));
			return true;
		case "key":
			// Any word other than escape, up, down or left counts as right.
			Input.PressKey(arg == "escape" ? KeyCode.Escape : arg == "up" ? KeyCode.UpArrow : arg == "down" ? KeyCode.DownArrow
				: arg == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
			Player.Frames(2);
			return true;
		case "swipe":
			// Unknown directions also swipe right; every swipe starts at the screen centre.
			Vector2 d = arg == "up" ? new Vector2(0, 60) : arg == "down" ? new Vector2(0, -60) : arg == "left" ? new Vector2(-60, 0) : new Vector2(60, 0);
			Touch(new Vector2(Screen.width / 2f, Screen.height / 2f), d);
			return true;
		case "tap":
			GameObject button = GameObject.Find(arg);
			if (button == null)
			{
				Console.WriteLine("no active object named " + arg);
				// Returns true, so the miss is reported instead of the usage line and a status
				// line still follows.
				return true;
			}
			BoxCollider2D box = button.GetComponent<BoxCollider2D>();
			// SimpleButton tests touches against the BoxCollider2D, so the tap aims at the
			// collider's centre, shifted by its offset.
			Vector3 world = box == null ? button.transform.position : button.transform.position + (Vector3)box.offset;
			Touch(Camera.main.WorldToScreenPoint(world), Vector2.zero);
			return true;
		case "pause":
			Player.Pause(true);
			Player.Frame();
			Player.Pause(false);
			Player.Frames(2);
			return true;
		case "quit":
			Application.Quit();
			return true;
		}
		return false;
	}

	// A touch that begins at start, moves by delta and ends, one frame each, then a frame without touch.
	static void Touch(Vector2 start, Vector2 delta)
	{
		Input.AddTouch(new Touch { position = start, phase = TouchPhase.Began });
		Player.Frame();
		// A zero delta gives Stationary, so a tap is Began, Stationary, Ended, and SimpleButton
		// reports a press on the Ended touch.
		Input.AddTouch(new Touch { position = start + delta, deltaPosition = delta, phase = delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved });
		Player.Frame();
		Input.AddTouch(new Touch { position = start + delta, phase = TouchPhase.Ended });
		Player.Frames(2);
	}

	public static string Status()
	{
		string s = "[" + Application.loadedLevelName + "]";
		GameController gc = GameController.instance;
		if (gc != null)
		{
			int i = GameController.currentLevelIndex;
			// PlayerPrefs.GetInt gives 0 for a level with no saved "cp" key.
			s += " level " + i + (GameController.inChallenge ? " challenge" : "") + " gems " + gc.totalGems + " cp " + PlayerPrefs.GetInt("cp" + i);
			if (gc.dog != null && gc.dog.bodyParts.Count > 0)
			{
				Vector2 head = gc.dog.getHeadGridPosition();
				s += " dog " + gc.dog.state + " head " + head.x + "," + head.y;
			}
		}
		string open = "";
		foreach (Type t in new[] { typeof(Settings), typeof(ClearData), typeof(PauseMenu), typeof(LevelSelect), typeof(DogToysPopup), typeof(Checkpoint),
			typeof(ChallengePopup), typeof(SharePopup), typeof(Store) })
			if (UnityEngine.Object.FindObjectOfType(t) != null)
				open += " " + t.Name;
		// For example "[Game] level 3 gems 12 cp 0 open: PauseMenu", with open keeping its leading
		// space.
		return s + (open == "" ? "" : " open:" + open);
	}
}
