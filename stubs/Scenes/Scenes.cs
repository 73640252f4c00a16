// Stand-in for the Unity scenes "TitleScreen", "Game" and "Ending" and for the "sound manager" resource: each scene is
// built in code with the objects, components and links the scripts read, blank art filled by Art.Fill.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public static readonly string[] musics = { "music_game", "music_challenge", "music_boss", "music_intro" };
	public static readonly string[] sounds = {
		"bark 2", "bark 3", "blowup", "boost", "checkpoint_activate", "cream attack", "cream eat 1", "crossbounce",
		"crusher", "crusher splat", "cupcake spawn", "cupcake throw", "dog_land", "dog_retract", "dog_retract_head",
		"dog_retract_short", "dog_stretch", "door_button_bip", "door_lock_break", "door_open", "drop", "explosion",
		"falling", "finish", "flame", "flip", "flip_tile", "grab", "hand_clang", "hit", "key", "knife_hit", "knife_out",
		"laugh", "menu_open", "no_shake", "pipe_enter", "swipe", "switch", "timeout", "transition", "wafer break"
	};

	// Objects of the scene being built that start active, in creation order; they are activated together at the end so
	// that every Awake finds its fields set.
	private static List<GameObject> toActivate = new List<GameObject>();

	public static void Install()
	{
		Player.scenes["TitleScreen"] = buildTitle;
		Player.scenes["Game"] = buildGame;
		Player.scenes["Ending"] = buildEnding;
		registerSoundManager();
	}

	private static void registerSoundManager()
	{
		if(Resources.Load("sound manager") != null)
		{
			return;
		}
		Player.assetMode = true;
		GameObject prefab = new GameObject("soundManager");
		SoundManager sm = prefab.AddComponent<SoundManager>();
		sm.musicNames = soundArray(musics);
		sm.soundNames = soundArray(sounds);
		Player.assetMode = false;
		Resources.Register("sound manager", prefab);
	}

	private static SoundManager.SOUND[] soundArray(string[] names)
	{
		SoundManager.SOUND[] a = new SoundManager.SOUND[names.Length];
		for(int i = 0; i < names.Length; i++)
		{
			a[i] = new SoundManager.SOUND { name = names[i], clip = new AudioClip { name = names[i] } };
		}
		return a;
	}

	// Start of every scene: GlobalSettings first (live at once), then the main camera.
	private static Camera beginScene()
	{
		registerSoundManager();
		toActivate.Clear();
		new GameObject("GlobalSettings").AddComponent<GlobalSettings>();
		GameObject camGo = new GameObject("Main Camera");
		camGo.tag = "MainCamera";
		camGo.transform.position = new Vector3(0, 0, -10);
		Camera cam = camGo.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 160;
		return cam;
	}

	private static void endScene()
	{
		foreach(GameObject go in toActivate)
		{
			go.SetActive(true);
		}
		toActivate.Clear();
	}

	// A scene object built inactive; it becomes active at endScene unless it starts inactive.
	private static GameObject obj(string name, Transform parent, float x, float y, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if(parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		if(active)
		{
			toActivate.Add(go);
		}
		return go;
	}

	private static T add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		Art.Fill(c);
		return c;
	}

	private static GameObject sprite(string name, Transform parent, float x, float y, bool active = true)
	{
		GameObject go = obj(name, parent, x, y, active);
		add<SpriteRenderer>(go);
		return go;
	}

	private static SimpleButton button(string name, Transform parent, float x, float y, float w, float h)
	{
		GameObject go = sprite(name, parent, x, y);
		go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
		return add<SimpleButton>(go);
	}

	private static TextComponent text(string name, Transform parent, float x, float y)
	{
		return add<TextComponent>(obj(name, parent, x, y));
	}

	// The fade cover with the logo and the dog curtain; scenes left for another scene get a loading animation.
	private static TransitionController transition(Transform cam, bool loading)
	{
		GameObject go = sprite("transition", cam, 0, 0);
		TransitionController t = add<TransitionController>(go);
		t.logo = sprite("transition logo", cam, 0, 40);
		t.uiDog = add<UIDog>(obj("uiDog", cam, 0, 0));
		t.uiDog.butt = sprite("butt", t.uiDog.transform, -300, 0);
		t.uiDog.torso = sprite("torso", t.uiDog.transform, 0, 0);
		t.uiDog.face = sprite("face", t.uiDog.transform, 300, 0);
		if(loading)
		{
			t.loadingAnim = sprite("loading", cam, 0, -100, false);
		}
		return t;
	}
}
