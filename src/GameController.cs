/*
 * Runs the game scene. Awake restores saved progress from PlayerPrefs and builds the level at the
 * saved checkpoint plus its neighbours, laid end to end along x. A level with a challenge also
 * gets a challenge level placed above or below it. Each level is read from XML, makeList decodes
 * its layers into Tile records, and createLayerXml turns those records into game objects, looking
 * prefabs up by name through getPrefab. Each frame Update streams levels in and out as the dog
 * crosses level edges, reports doghouse achievements and eases the camera toward the dog. Other
 * scripts share the static levels, currentLevelIndex, inChallenge and instance, all of which Awake
 * sets up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Public constant total used elsewhere; this class never compares it against
	/// totalGemsInGame_debug or totalGemsInLevels.
	/// </summary>
	public const int totalGemsInGame = 412;
	/// <summary>
	/// One bit per neighbour of a border cell; createCakeWallTopBorder ORs these into a mask and
	/// then tests combinations of TOP, BOTTOM, LEFT and RIGHT plus one diagonal to pick a sprite.
	/// </summary>
	private const int TOP_LEFT = 1 << 0;
	private const int TOP = 1 << 1;
	private const int TOP_RIGHT = 1 << 2;
	private const int LEFT = 1 << 3;
	private const int RIGHT = 1 << 4;
	private const int BOTTOM_LEFT = 1 << 5;
	private const int BOTTOM = 1 << 6;
	private const int BOTTOM_RIGHT = 1 << 7;

	/// <summary>
	/// Searched by GameObject name in getPrefab, so a tile type string must match a prefab name
	/// exactly unless createLayerXml maps it to another name.
	/// </summary>
	public GameObject[] prefabs;
	public GameObject[] dogToys_prefabs;
	public Sprite[] groundSprites;
	public Sprite[] backgroundSprites;

	/// <summary>
	/// Sprite set for one row of cake wall; the back layer arrays below are indexed by row (-yT) in
	/// createCakeWallBackTile, and the sprite within the row is then chosen by theme.
	/// </summary>
	[System.Serializable]
	public class TILES_BACK_LAYER
	{
		public Sprite[] sprites;
	}

	/// <summary>
	/// Border sprite sets per theme, indexed by the value computed in createCakeWallTopBorder (0 to
	/// 30 in the shown cases).
	/// </summary>
	public Sprite[] sponge_border_sprites;
	public Sprite[] chocolate_border_sprites;
	public Sprite[] wedding_border_sprites;

	public TILES_BACK_LAYER[] spongeBackLayers;
	public TILES_BACK_LAYER[] chocolateBackLayers;
	public TILES_BACK_LAYER[] weddingBackLayers;

	public GameObject dogLegs;
	public GameObject dogBodyOultineMid;
	public GameObject dogBodyOultineEnd;
	public Sprite dogBodyOutlinedMidSprite1;
	public Sprite dogBodyOutlinedMidSprite2;
	public GameObject dogBodyTopMid;
	public GameObject dogBodyTopEnd;
	public Sprite dogBodyTopMidSprite1;
	public Sprite dogBodyTopMidSprite2;


	public DogController dog;
	public GameObject impact;
	public GameObject tile2_pref;
	public GameObject tile_top_border_pref;
	public GameObject tile_metal_pref;
	public GameObject backTile_pref;
	public GameObject mine_pref;

	public GameObject dog_pref;
	public GameObject spinner_pref;
	public GameObject particles_pref;
	public GameObject starfield_pref;
	public GameObject toy_tennis_ball;
	public Material customSpriteMaterial;
	public Material customTintMaterial;
	public Material customTintWithIntensityMaterial;
	public Material multiplyMaterial;

    public static GameController instance;
	
	/// <summary>
	/// Screen size copied from GlobalSettings in Awake.
	/// </summary>
	public static float currentHeight;
	public static float currentWidth;
	/// <summary>
	/// When true, getCurrentLevel returns the challenge level attached to the current level, and
	/// Update stops streaming main levels and clamps the camera inside the challenge level.
	/// </summary>
	public static bool inChallenge;

	/// <summary>
	/// Per-level configuration; its position in levelParameters is the build index used everywhere
	/// else (levels, checkpoints, PlayerPrefs keys).
	/// </summary>
	public struct LevelParameter
	{
		public string name;
		public int cost;
		/// <summary>
		/// Resource name of an optional challenge level; when null, no challenge object is built
		/// for this index.
		/// </summary>
		public string challenge;
		/// <summary>
		/// Passed to ChallengeController.setTotalTime when the challenge level is built.
		/// </summary>
		public int challengeTime;
		/// <summary>
		/// Chooses where the challenge level sits: y -340 when true, y 340 when false.
		/// </summary>
		public bool challengeIsDown;
		/// <summary>
		/// Passed to DogToyCollectible.init for the level's dog_toy tile.
		/// </summary>
		public int indexToy;
	}

	/// <summary>
	/// One decoded map cell. xT counts columns from 0 and yT counts rows downward as 0, -1, -2...,
	/// so world y is yT * 20 and grid row for Level.setTile is -yT.
	/// </summary>
	public struct Tile
	{
		public string type;
		public int xT;
		public int yT;
		/// <summary>
		/// Degrees after makeList's remapping: 0, -90, 90 or 180 for zero to three '*' marks;
		/// translate only compensates these values.
		/// </summary>
		public int rotation;
		public bool flipped;
	}

	/// <summary>
	/// Gem totals indexed by build index, in the same comma-separated layout that
	/// generateLevelParameters logs.
	/// </summary>
	private int[] totalGemsInLevels = new int[] {
		16, 11, 8, 9, 8, 7, 7, 5, 6, 12,
		6, 7, 6, 9, 6, 7, 11, 10, 6, 12,
		8, 8, 5, 9, 12, 6, 10, 11, 11, 6,
		10, 7, 5, 12, 10, 6, 6, 6, 9, 10,
		5, 9, 6, 6, 8, 6, 9, 12, 6, 9
	};

	/// <summary>
	/// Sized 100 but filled in Awake only for indices below levelParameters.Length.
	/// </summary>
	public int[] gemsCollectedInLevels = new int[100];
	
    /// <summary>
    /// Static so other scripts reach level objects by build index; it survives scene reloads, which
    /// is why Awake nulls every slot before rebuilding.
    /// </summary>
    public static GameObject[] levels = new GameObject[100];
    public static int currentLevelIndex = 0;

    /// <summary>
    /// Array order defines the build index of each level; inserting an entry shifts every later
    /// level's saved checkpoint, gem keys and theme range.
    /// </summary>
    public static LevelParameter[] levelParameters = new LevelParameter[]{
		new LevelParameter {
			name = "v2_level1",
		},
		new LevelParameter {
			name = "v2_level_metal_1",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_cherry_bomb_alt",
			cost = 11,
			challenge = "v2_extra_1_easy",
			challengeTime = 18,
			indexToy = 0
		},
		new LevelParameter {
			name = "v2_helm_simple_bounce_candy_wafer_intro",
			cost = 15,
		},
		new LevelParameter {
			name = "v2_helm_simple_pipes_intro",
			cost = 14,
		},
		new LevelParameter {
			name = "v2_helm_simple_buzzsaws_intro",
			cost = 9,
			challenge = "v2_extra_8",
			challengeTime = 26,
			challengeIsDown = true,
			indexToy = 1
		},
		new LevelParameter {
			name = "v2_helm_simple_candle_intro",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_safe_cream",
			cost = 13,
		},
		new LevelParameter {
			name = "v2_poison_cream_intro",
			cost = 10,
			challenge = "v2_extra_9",
			challengeTime = 28,
			indexToy = 2
		},
		new LevelParameter {
			name = "v2_helm_simple_evil_cream_intro",
			cost = 12,
		},
		new LevelParameter {
			name = "v2_helm_simple_metalblock_sparkler_intro",
			cost = 15,
			challenge = "v2_extra_14",
			challengeTime = 15,
			indexToy = 3
		},
		new LevelParameter {
			name = "v2_helm_simple_crushers_intro",
			cost = 12,
		},
		new LevelParameter {
			name = "v2_helm_simple_thunder_intro",
			cost = 11,
		},
		new LevelParameter {
			name = "v2_candy_buttons",
			cost = 14,
		},
		new LevelParameter {
			name = "v2_jelly_corner_intro",
			cost = 10,
			challenge = "v2_extra_3",
			challengeTime = 33,
			challengeIsDown = true,
			indexToy = 4
		},
		new LevelParameter {
			name = "v2_cherry_bomb2",
			cost = 13,
		},
		new LevelParameter {
			name = "v2_helm_lightning_primer",
			cost = 8,
		},
		new LevelParameter {
			name = "v2_rolling_pin_vertical",
			cost = 12,
			challenge = "v2_extra_2",
			challengeTime = 19,
			indexToy = 5
		},
		new LevelParameter {
			name = "v2_helm_simple_ABblocks_poison_drips_intro",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_cream",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_cherry_bomb4",
			cost = 14,
		},
		new LevelParameter {
			name = "v2_helm_hectic_action",
			cost = 12,
			challenge = "v2_extra_7",
			challengeTime = 18,
			indexToy = 6
		},
		new LevelParameter {
			name = "v2_bomb_jam",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_rolling_pin",
			cost = 11,
		},
		new LevelParameter {
			name = "v2_slicer_enemy_jelly",
			cost = 14,
			challenge = "v2_extra_5",
			challengeTime = 17,
			indexToy = 7
		},
		new LevelParameter {
			name = "v2_helm_two_sparklers",
			cost = 12,
		},
		new LevelParameter {
			name = "v2_helm_poison_bombs",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_cream2",
			cost = 9,
		},
		new LevelParameter {
			name = "v2_cream_poison2",
			cost = 15,
		},
		new LevelParameter {
			name = "v2_helm_poisoned_cream",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_helm_buzzsaw_hell",
			cost = 10,
			challenge = "v2_extra_13",
			challengeTime = 13,
			challengeIsDown = true,
			indexToy = 8
		},
		new LevelParameter {
			name = "v2_helm_minoan_maze",
			cost = 14,
		},
		new LevelParameter {
			name = "v2_helm_tricky_saws",
			cost = 12,
		},
		new LevelParameter {
			name = "v2_jellyfish",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_helm_corridor_bomb",
			cost = 9,
			challenge = "v2_extra_6",
			challengeTime = 26,
			indexToy = 9
		},
		new LevelParameter {
			name = "v2_helm_poison_jaw",
			cost = 12,
		},
		new LevelParameter {
			name = "v2_helm_jellyfish_formation",
			cost = 10,
			challenge = "v2_extra_10",
			challengeTime = 18,
			indexToy = 10
		},
		new LevelParameter {
			name = "v2_helm_two_doors_hard",
			cost = 14,
		},
		new LevelParameter {
			name = "v2_slicer_enemy4",
			cost = 11,
		},
		new LevelParameter {
			name = "v2_helm_baked_gems",
			cost = 8,
			challenge = "v2_extra_11_flipped",
			challengeTime = 17,
			challengeIsDown = true,
			indexToy = 11
		},
		new LevelParameter {
			name = "v2_helm_lockjaw",
			cost = 10,
		},
		new LevelParameter {
			name = "v2_helm_scary_bomb_knives_new",
			cost = 10,
			challenge = "v2_extra_12",
			challengeTime = 7,
			indexToy = 12
		},
		new LevelParameter {
			name = "v2_helm_jelly_cage_new",
			cost = 9,
		},
		new LevelParameter {
			name = "v2_helm_the_odyssey",
			cost = 8,
		},
		new LevelParameter {
			name = "v2_helm_the_long_mile",
			cost = 14,
		},
		new LevelParameter {
			name = "v2_helm_droplet_torture",
			cost = 12,
			challenge = "v2_extra_15",
			challengeTime = 21,
			challengeIsDown = true,
			indexToy = 13
		},
		new LevelParameter {
			name = "v2_helm_cream_hell_new",
			cost = 8,
		},
		new LevelParameter {
			name = "v2_helm_crushers_and_cream",
			cost = 12,
		},
		new LevelParameter {
			name = "v2_poison",
			cost = 13,
			challenge = "v2_extra_4",
			challengeTime = 20,
			indexToy = 14
		},
		new LevelParameter {
			name = "v2_boss",
			cost = 12,
		},
	};

	/// <summary>
	/// Throws IndexOutOfRangeException for an index past the table.
	/// </summary>
	public int getTotalGemsInLevel(int index)
	{
		return totalGemsInLevels[index];
	}

	public Sprite[] mineSprites;
	public Sprite[] metalTileSprites;

	public TransitionController transition;
	public UIController ui;
	public SoundManager soundManager;

	public Background skyBackground;

	/// <summary>
	/// Per-level checkpoint state loaded from "cp" + index; the shown code writes 1 when a doghouse
	/// pad is first built and 2 for level 0.
	/// </summary>
	public int[] checkpoints;

	/// <summary>
	/// Saved as "last cp" and clamped in Awake to the last valid build index.
	/// </summary>
	public int lastCheckPointLevel;

	public int totalGems;
	public int hasSeenTutorial;
	public static int totalGemsCollected;
	private int totalGemsInGame_debug;

	public int singleLifeCompleteIsOn;

	public Dictionary<string, int> gemStates = new Dictionary<string, int>();

	/// <summary>
	/// Incremented once per FixedUpdate; Update uses it to snap the camera for the first ticks and
	/// as the phase of the screen shake.
	/// </summary>
	public int timer;
	public bool frozen;
	/// <summary>
	/// Guards the doghouse achievement check so it fires once per level; reset only when Update
	/// advances to the next level.
	/// </summary>
	protected bool dogHousePassedInLevel;

	/// <summary>
	/// Shake amplitudes set by screenShake and reduced by 0.15 each frame in Update until zero.
	/// </summary>
	protected float screenShakeXValue;
	protected float screenShakeYValue;
	public float cameraTargetSize;

	/// <summary>
	/// When true, Update fixes the camera x at 380 units past the current level's left edge.
	/// </summary>
	public bool cameraPanForBoss;

	public bool bossHasDestroyedAnyCream;

	/// <summary>
	/// Order matters: the checkpoint is loaded and clamped, currentLevelIndex is set from it, and
	/// only then are levels built and the dog created (by the doghouse pad or dog tile of the
	/// current level).
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = 60;

		instance = this;

		// Sized to levelParameters so checkpoints[buildIndex] in createLayerXml is valid for every
		// configured level.
		checkpoints = new int[levelParameters.Length];

		totalGems = PlayerPrefs.GetInt("total gems");

		totalGemsCollected = PlayerPrefs.GetInt("total gems collected");
		Debug.Log("TOTAL GEMS COLLECTED: " + totalGemsCollected);

		hasSeenTutorial = PlayerPrefs.GetInt("has seen tutorial");

		currentLevelIndex = 0;

		inChallenge = false;

		lastCheckPointLevel = PlayerPrefs.GetInt("last cp");
		
		// A saved index beyond the level list (for example from a longer list) is pulled back to
		// the final level instead of overrunning the arrays.
		if(lastCheckPointLevel > levelParameters.Length - 1)
		{
			lastCheckPointLevel = levelParameters.Length - 1;
		}
		
		singleLifeCompleteIsOn = PlayerPrefs.GetInt("singleLifeCompleteIsOn");


		// A fresh start (checkpoint 0) turns singleLifeCompleteIsOn on and saves it.
		if(lastCheckPointLevel == 0)
		{
			singleLifeCompleteIsOn = 1;
			PlayerPrefs.SetInt("singleLifeCompleteIsOn", 1);
			PlayerPrefs.Save();
		}

		for(int i = 0; i < levelParameters.Length; i++)
		{
			checkpoints[i] = PlayerPrefs.GetInt("cp" + i);
			gemsCollectedInLevels[i] = PlayerPrefs.GetInt("gems collected" + i);
		}

		currentLevelIndex = lastCheckPointLevel;
		
		
		// Clears stale references left in the static array from a previous scene instance.
		for(int i = 0; i < levels.Length; i++)
		{
			levels[i] = null;
		}

		// Builds the current level and one on each side, clamped to the list. Example: checkpoint
		// 0 builds 0 and 1; checkpoint 10 builds 9, 10 and 11.
		int startLevel = currentLevelIndex - 1;
		if(startLevel < 0)
		{
			startLevel = 0;
		}
		
		// Levels are laid end to end: each starts where the previous ended. Example: if level 9 is
		// 40 tiles wide, level 10 starts at x 0 + 40 * 20 = 800.
		float xPosition = 0;
		int endLevel = currentLevelIndex + 1;
		
		if(endLevel > levelParameters.Length - 1)
		{
			endLevel = levelParameters.Length - 1;
		}
		for(int i = startLevel; i <= endLevel; i++)
		{
			if(i < levelParameters.Length)
			{
				createLevelXml(xPosition, i, true);
				
				// The challenge is built after the main level because createLevelXml stores the
				// challenge into the main level's challengeLevel field; it reuses the same
				// xPosition and gets its y from challengeIsDown.
				if(levelParameters[i].challenge != null)
				{
					createLevelXml(xPosition, i, true, true, levelParameters[i].challengeIsDown);
				}
			}
			// The next start x is read from the level object just built, so its Level WIDTH must
			// already be set by createTileMap.
			xPosition = getLevel(i).transform.position.x + getLevel(i).WIDTH * 20;
		}
		
		// Camera zoom and target start equal so Update does not animate a zoom on the first frame.
		Camera.main.orthographicSize = GlobalSettings.cameraZoomNormalSize;
		
		cameraTargetSize = GlobalSettings.cameraZoomNormalSize;
		currentWidth = GlobalSettings.screenWidthInPixels;
		currentHeight = GlobalSettings.screenHeightInPixels;

		// Positions UI from the orthographic half-height: the cog sits 16 units in from the top
		// right corner, using screenRatio to get the half-width.
		float uiYPos = GlobalSettings.cameraZoomNormalSize - 16;
		float uiXPos = GlobalSettings.cameraZoomNormalSize * GlobalSettings.screenRatio - 16;

		ui.cogButton.transform.localPosition = new Vector3(uiXPos, uiYPos, ui.cogButton.transform.localPosition.z);

		// The gem counter is anchored exactly at the top left corner.
		uiYPos = GlobalSettings.cameraZoomNormalSize;
		uiXPos = -GlobalSettings.cameraZoomNormalSize * GlobalSettings.screenRatio;
		ui.gemCounter.transform.localPosition = new Vector3(uiXPos, uiYPos, ui.gemCounter.transform.localPosition.z);

		// Extra buttons are placed 40 units above the top edge, off screen at this zoom.
		uiYPos = GlobalSettings.cameraZoomNormalSize + 40;
		uiXPos = 0;
		ui.extraButtons.transform.localPosition = new Vector3(uiXPos, uiYPos, ui.extraButtons.transform.localPosition.z);

		ui.gemCount.setStringValue(totalGems.ToString());

		if(AdsManager.instance != null)
		{
			AdsManager.instance.LoadAd();
		}

		
		// Analytics bucket by displayed checkpoint number; the first matching threshold wins, so
		// 23 reports the 20-29 bucket.
		int level_displayNumber = LevelSelect.getCheckpointDisplayNumber(GameController.currentLevelIndex);
		if(level_displayNumber>=40)
		{
			GameServices.TrackScreenView("Game: 40-50");
		}
		else if(level_displayNumber>=30)
		{
			GameServices.TrackScreenView("Game: 30-39");
		}
		else if(level_displayNumber>=20)
		{
			GameServices.TrackScreenView("Game: 20-29");
		}
		else if(level_displayNumber>=10)
		{
			GameServices.TrackScreenView("Game: 10-19");
		}
		else if(level_displayNumber>=5)
		{
			GameServices.TrackScreenView("Game: 5-9");
		}
		else
		{
			GameServices.TrackScreenView("Game: 1-4");
		}
	}

	/// <summary>
	/// Called by Unity when the app loses or regains focus; only the pause transition (true) acts,
	/// and only when the pause menu is not already open.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		// The pause menu is skipped while the dog is on a doghouse pad or a share reward is
		// pending.
		if(pauseStatus == true && !ui.pauseMenu.isOpen)
		{
			if(!instance.dog.onDogHousePad && !SharePopup.waitingForReward)
			{
				ui.pauseMenu.open();
			}

			// A pending share is completed on pause by calling the listener directly and clearing
			// the flag so it is not granted twice.
			if(SharePopup.waitingForReward)
			{
				SocialShareListener shareListener = (SocialShareListener)FindObjectOfType(typeof(SocialShareListener));
				shareListener.Shared("");//Assume everything worked.
				SharePopup.waitingForReward = false;
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// Music starts only when no ad is currently on screen.
		if(GameServices.IsAdDisplayed() == false)
		{
			SoundManager.getInstance().playMusic("music_game", 0.9f, 0.0f);
		}
	}

	/// <summary>
	/// Builds one level or challenge object from XML. Editor builds read the file beside the
	/// project folder; other builds load a TextAsset from Resources, using the challenge name when
	/// challenge is true. Main levels are stored in levels[buildIndex]; challenges are linked from
	/// the main level instead, so the main level must already exist. With allAtOnce the level is
	/// built immediately; otherwise only tile data is stored and this method spawns nothing.
	/// </summary>
	GameObject createLevelXml(float xPos, int buildIndex, bool allAtOnce = false, bool challenge = false, bool challengeIsDown = false)
	{
		XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
		// A null resolver stops the XML parser from fetching external entities or DTDs.
		xmlDoc.XmlResolver = null;

		if(GlobalSettings.instance.editorBuild)
		{
			string xmlPath = Application.dataPath + "/../";                  // xmlPath is the path of the xml document.
			xmlPath = xmlPath + "levels/" + levelParameters[buildIndex].name + ".xml";
			string xmlString = System.IO.File.ReadAllText(xmlPath);
			xmlDoc.LoadXml(xmlString);                        // load the file.
		}
		else
		{
			string levelString = "levels/" + levelParameters[buildIndex].name;
			if(challenge)
			{
				levelString = "levels/" + levelParameters[buildIndex].challenge;
			}
			TextAsset textAsset = (TextAsset)Resources.Load(levelString, typeof(TextAsset));
			xmlDoc.LoadXml(textAsset.text);  
		}

		XmlNodeList lvlNodes = xmlDoc.GetElementsByTagName("level");      // array of the level nodes.
		XmlNode levelNode = null;
		// Only the first level element is used; without one, the returned object has a Level
		// component but no map, tiles or position set.
		if(lvlNodes.Count > 0)
		{
			levelNode = lvlNodes.Item(0);
		}

		

		GameObject obj = new GameObject();
		Level level = obj.AddComponent<Level>();
		if(!challenge)
		{
			levels[buildIndex] = obj;
		}
		else
		{
			ChallengeController chal = obj.AddComponent<ChallengeController>();
			chal.setTotalTime(levelParameters[buildIndex].challengeTime);
			// Requires levels[buildIndex] to have been created first; otherwise GetComponent on
			// null throws.
			levels[buildIndex].GetComponent<Level>().challengeLevel = level;

		}


		if(levelNode != null)
		{
			// Width and height are in tiles; width also drives the row wrapping in makeList.
			int levelWidth = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("w").Value);
			int levelHeight = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("h").Value);

			level.createTileMap(levelWidth, levelHeight);

			level.name = levelParameters[buildIndex].name;
			if(challenge)
			{
				level.name = levelParameters[buildIndex].challenge;
			}
			
			level.index = buildIndex;

			// The XML theme is read but then overwritten by build index ranges: 0-13 get theme 1,
			// 14-34 theme 2, the rest theme 3. Example: build index 20 gets theme 2.
			level.theme = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("theme").Value);
			
			if(buildIndex <= 13)
			{
				level.theme = 1;
			}
			else if(buildIndex <= 34)
			{
				level.theme = 2;
			}
			else
			{
				level.theme = 3;
			}

			// Main levels keep the object's current y; challenge levels are offset vertically by
			// 340 in the chosen direction at the same x.
			if(challenge)
			{
				if(challengeIsDown)
				{
					obj.transform.position = new Vector3(xPos, -340, obj.transform.position.z);
				}
				else
				{
					obj.transform.position = new Vector3(xPos, 340, obj.transform.position.z);
				}
			}
			else
			{
				obj.transform.position = new Vector3(xPos, obj.transform.position.y, obj.transform.position.z);
			}

			// Layer nodes named b, t, a and f are parsed the same way and appended in document
			// order, so later layers' tiles are processed after earlier ones in createLayerXml.
			foreach(XmlNode node in levelNode.ChildNodes)
			{
				if(node.Name == "b")
				{
					level.tiles.AddRange(makeList(node.InnerText, levelWidth));
				}
				if(node.Name == "t")
				{
					level.tiles.AddRange(makeList(node.InnerText, levelWidth));
				}
				if(node.Name == "a")
				{
					level.tiles.AddRange(makeList(node.InnerText, levelWidth));
				}
				if(node.Name == "f")
				{
					level.tiles.AddRange(makeList(node.InnerText, levelWidth));
				}
				// Connection endpoints come from sx/sy (start) and mx/my (end).
				if(node.Name == "conn")
				{
					int startX = XmlConvert.ToInt32(node.Attributes.GetNamedItem("sx").Value);
					int startY = XmlConvert.ToInt32(node.Attributes.GetNamedItem("sy").Value);

					int endX = XmlConvert.ToInt32(node.Attributes.GetNamedItem("mx").Value);
					int endY = XmlConvert.ToInt32(node.Attributes.GetNamedItem("my").Value);

					Level.Connection c = new Level.Connection();
					c = new Level.Connection {
						xStart=startX, 
						yStart=startY, 
						xEnd=endX, 
						yEnd=endY
					};

					level.connections.Add(c);
				}
				// A path stores its start cell and the raw pts string; the string is parsed
				// elsewhere.
				if(node.Name == "path")
				{
					int pathStartX = XmlConvert.ToInt32(node.Attributes.GetNamedItem("x").Value);
					int pathStartY = XmlConvert.ToInt32(node.Attributes.GetNamedItem("y").Value);

					string pathStr = node.Attributes.GetNamedItem("pts").Value;

					Level.Path p = new Level.Path();
					p = new Level.Path {
						xStart=pathStartX, 
						yStart=pathStartY,
						str=pathStr
					};

					level.paths.Add(p);
				}
			}
			// buildAtOnce is called only after all tiles, connections and paths are stored.
			if(allAtOnce)
			{
				level.buildAtOnce();
			}
		}
		return obj;
	}


	/// <summary>
	/// Decodes one run-length encoded layer. Entries are comma separated as "type" or "type:count".
	/// Trailing '+' marks a flipped tile and trailing '*' marks add 90 degrees each; '+' is
	/// stripped first, so it must come after the stars. "-" is an empty cell that still advances
	/// the cursor. Cells fill left to right, wrapping to the next row down after w columns. Example
	/// with w 4: "ground1:6" gives (0,0),(1,0),(2,0),(3,0),(0,-1),(1,-1).
	/// </summary>
	List<Tile> makeList ( string layerXml, int w )
	{
		List<Tile> thisLayer = new List<Tile>();

		string[] tileSeparator = new string[] { "," };
		string[] tiles = layerXml.Split(tileSeparator, System.StringSplitOptions.None);
		
		int cursorY = 0;
		int cursorX = 0;
		Tile tile;
		for(int k = 0; k < tiles.Length; k++)
		{
			string[] amountSeparator = new string[] { ":" };
			// A count that is not an integer makes int.Parse throw FormatException.
			string[] amount = tiles[k].Split(amountSeparator, System.StringSplitOptions.None);
			int reps = 0;
			if(amount.Length > 1)
			{
				reps = int.Parse(amount[1]);
			}
			else
			{
				reps = 1;
			}

			
			string curType = amount[0];

			int rotation = 0;

			bool flipped = false;
			// Any number of trailing '+' all mean flipped; they are removed so the type name is
			// clean.
			while(curType[curType.Length - 1] == '+')
			{
				curType = curType.Substring(0, curType.Length - 1);
				flipped = true;
			}
			// Each '*' adds 90. Example: "pipe1**+" becomes type "pipe1", flipped, rotation 180.
			while(curType[curType.Length - 1] == '*')
			{
				curType = curType.Substring(0, curType.Length - 1);
				rotation += 90;
			}


			// Remaps the star count to Unity's signed z rotation: one star (90) becomes -90 and
			// three stars (270) become 90; 0 and 180 stay as they are.
			if(rotation == 90)
			{
				rotation = -90;
			}
			else if(rotation == 270)
			{
				rotation = 90;
			}


			// Each repetition is a separate Tile at successive cursor positions, so a run can wrap
			// across rows.
			for(int l = 0; l < reps; l++)
			{
				if(curType != "-")
				{
					tile = new Tile {
						type = curType,
						xT = cursorX,
						yT = cursorY,
						rotation = rotation,
						flipped = flipped
					};

					thisLayer.Add(tile);
				}
				// Cursor moves even for "-" cells so gaps keep later tiles aligned.
				cursorX++;
				if(cursorX >= w)
				{
					cursorX = 0;
					cursorY--;
				}
			}
		}

		return thisLayer;
	}

	/// <summary>
	/// Spawns objects for tiles[currentIndex] up to n tiles, allowing a level to be built in
	/// batches. Returns false and advances currentIndex when tiles remain. When the end is reached
	/// it builds the wall top borders and cream borders and returns true, leaving currentIndex
	/// unchanged. Example: 250 tiles, n 100: calls cover 0-99, 100-199, then 200-249 returning
	/// true.
	/// </summary>
	public bool createLayerXml(GameObject level, List<Tile> tiles, int w, int h, int buildIndex, ref int currentIndex, int n)
	{
		Level levelComp = level.GetComponent<Level>();

		bool allDone = false;

		// Reaching exactly tiles.Count also counts as done, so a final batch that ends on the last
		// tile triggers border generation.
		int maxIndex = currentIndex + n;
		if(maxIndex >= tiles.Count)
		{
			maxIndex = tiles.Count;
			allDone = true;
		}

		// Local positions are xT * 20, yT * 20 in the level's space; z orders depth, with
		// backgrounds at 40 and interactive pieces between 2 and 17.
		for(int i = currentIndex; i < maxIndex; i++)
		{
			string name = tiles[i].type;
			int xT = tiles[i].xT;
			int yT = tiles[i].yT;
			int rotate = tiles[i].rotation;
			bool flipped = tiles[i].flipped;

			// Grab tiles are wall tiles forced to single-tile borders; both this and ground1 go
			// through createCakeWallBackTile, which also registers the cell.
			if(name == "grab_tile1")// grabby
			{
				GameObject tileObj = createCakeWallBackTile(levelComp, xT, yT, true);
				tileObj.transform.parent = level.transform;
				tileObj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
			}
			else if(name == "ground1")// ground
			{
				GameObject tileObj = createCakeWallBackTile(levelComp, xT, yT, false);
				tileObj.transform.parent = level.transform;
				tileObj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
			}


			else if(name == "metal_tile")
			{
				// Metal tiles are registered both in metalTiles and in the grid with the "metal"
				// flag.
				GameObject tileObj = GameObject.Instantiate(tile_metal_pref);

				tileObj.transform.parent = level.transform;
				tileObj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				levelComp.metalTiles.Add(tileObj);
				
				
				levelComp.setTile(xT,-yT,false,false,true,go:tileObj, flag:"metal");
			}

			else if (name.StartsWith("back"))
			{
				string prefix = name.Substring(0,4);
				// Background tiles take their sprite number from the name after "back" and sit at
				// z 40, behind everything else.
				GameObject tileObj = createAutoTile(2, name, flipped);
				tileObj.transform.parent = level.transform;
				tileObj.transform.localPosition = new Vector3(xT * 20, yT * 20, 40);
				tileObj.transform.Rotate(new Vector3(0,0,rotate));

				if(flipped)
				{
					Vector3 scale = tileObj.transform.localScale;
					scale.x *= -1;
					tileObj.transform.localScale = scale;
				}

				// Rotation is compensated here, but flipped is passed as false, so flipping only
				// mirrors the scale without an extra offset.
				translate(tileObj, rotate, false);

				tileObj.AddComponent<FloatingBackgroundElement>();
				tileObj.GetComponent<FloatingBackgroundElement>().init(levelComp);
			}
			else if (name.StartsWith("rolling_pin"))
			{
				// The trigger is centred in its cell (+10, -10); other rolling pin pieces take the
				// cell corner and register as path entities.
				if(name == "rolling_pin_trigger")
				{
					GameObject rollerPin = GameObject.Instantiate(getPrefab(name));
					rollerPin.transform.parent = level.transform;
					rollerPin.transform.localPosition = new Vector3(xT * 20 + 10, yT * 20 - 10, 10);
				
					rollerPin.GetComponent<RollingPinTrigger>().init(levelComp);
				}
				else
				{
					GameObject rollerPin = GameObject.Instantiate(getPrefab(name));
					rollerPin.transform.parent = level.transform;
					rollerPin.transform.localPosition = new Vector3(xT * 20, yT * 20, 2);
					rollerPin.transform.Rotate(new Vector3(0,0,rotate));
				
					rollerPin.GetComponent<RollingPin>().assignPos(xT, -yT);
					
					levelComp.setTile(xT,-yT,false,false,false,go:rollerPin, flag:"default");

					levelComp.pathEntities.Add(rollerPin.GetComponent<RollingPin>());
				}
			}
			else if (name == "dicer_tile_mid1" || name == "dicer_tile_mid2" || name == "dicer_tile_end" || name == "dicer_tile_corner")
			{

				// Dicer pieces are the only pieces here whose flip is passed to translate,
				// shifting them back into the cell after mirroring.
				GameObject dicerTile = GameObject.Instantiate(getPrefab(name));
				dicerTile.transform.parent = level.transform;
				dicerTile.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				dicerTile.transform.Rotate(new Vector3(0,0,rotate));

				if(flipped)
				{
					Vector3 scale = dicerTile.transform.localScale;
					scale.x *= -1;
					dicerTile.transform.localScale = scale;
				}

				translate(dicerTile, rotate, flipped);
			}
			else if (name.StartsWith("sparkler"))
			{
				// The flame is a path entity; any other sparkler name is the stick, centred in its
				// cell and stored in the grid with the "sparkler stick" flag.
				if(name == "sparkler_flame")
				{
					GameObject sparkler = GameObject.Instantiate(getPrefab(name));
					sparkler.transform.parent = level.transform;
					sparkler.transform.localPosition = new Vector3(xT * 20, yT * 20, 15);

					Sparkler sparklerComp = sparkler.GetComponent<Sparkler>();
					sparklerComp.assignPos(xT, -yT);
					levelComp.pathEntities.Add(sparklerComp);

				}
				else
				{
					GameObject sparkler = GameObject.Instantiate(getPrefab(name));
					sparkler.transform.parent = level.transform;
					sparkler.transform.localPosition = new Vector3(xT * 20 + 10, yT * 20 - 10, 16);
					sparkler.transform.Rotate(new Vector3(0,0,rotate));
					levelComp.setTile(xT,-yT,false,false,false,go:sparkler, flag:"sparkler stick");
				}
			}
			else if (name == "mine")
			{
				// Mines are centred in their cell and only collected into the level's mine list;
				// they are not registered in the grid.
				GameObject mine = GameObject.Instantiate(mine_pref);
				mine.transform.parent = level.transform;
				mine.transform.localPosition = new Vector3(xT * 20 + 10, yT * 20 - 10, 10);
				levelComp.mines.Add(mine);
			}
			else if (name.StartsWith("candle"))
			{
				GameObject candle = GameObject.Instantiate(getPrefab(name));
				candle.transform.parent = level.transform;
				candle.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				// Every candle part is spawned, but only candle_top is registered, through the
				// Candle on its first child.
				if(name == "candle_top")
				{
					levelComp.candles.Add(candle.transform.GetChild(0).GetComponent<Candle>());
				}
			}

			else if(name.StartsWith("breakable_block"))
			{
				// Both breakable variants share one prefab; breakable_block2 is switched to type 2
				// after spawning.
				GameObject breakable = GameObject.Instantiate(getPrefab("breakable_block"));
				breakable.transform.parent = level.transform;
				breakable.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				breakable.transform.Rotate(new Vector3(0,0,rotate));

				translate(breakable, rotate, flipped);

				levelComp.breakableBlocks.Add(breakable.GetComponent<BreakableBlock>());
				if(name == "breakable_block2")
				{
					breakable.GetComponent<BreakableBlock>().setType(2);
				}
				level.GetComponent<Level>().setTile(xT,-yT,false,false,false,go:breakable, flag:"default");

			}




			else if (name == "dog" && buildIndex == currentLevelIndex)
			{
				// The dog tile spawns the dog only for the current level, and only if no doghouse
				// pad was registered earlier in this level, since the pad branch places the dog
				// itself.
				if(levelComp.dogHousePad == false)
				{
					GameObject dogObj = GameObject.Instantiate(dog_pref);
					dogObj.transform.position = new Vector3(xT * 20 + 10 + level.transform.position.x, yT  * 20 - 13, 10);
					
					dog = dogObj.GetComponent<DogController>();

				}
			}

			else if (name.StartsWith("pipe"))
			{

				// Pipe ends (pipe1, pipe_red1) are registered with their grid cell and rotation;
				// other pipe pieces are only spawned.
				GameObject pipeObj = GameObject.Instantiate(getPrefab(name));
				pipeObj.transform.parent = level.transform;
				pipeObj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				pipeObj.transform.Rotate(new Vector3(0,0,rotate));

				translate(pipeObj, rotate, false);

				if(name == "pipe1" || name == "pipe_red1")
				{
					PipeEnd end = pipeObj.GetComponent<PipeEnd>();
					end.assignTile(xT, -yT, rotate);

					levelComp.pipes.Add(end);
				}
				// The bone symbol is initialised only in main levels; a level object carrying a
				// ChallengeController skips it.
				if(name == "pipe_red2")
				{
					if(level.GetComponent<ChallengeController>() == null)
					{
						pipeObj.transform.GetChild(0).GetComponent<BoneSymbolOnPipe>().init(buildIndex);
					}
				}
			}



			else if (name == "spinner")
			{
				// Spinner, jaws and dice blade follow the same pattern: spawn at the cell, give
				// the component its grid cell, add it to pathEntities.
				GameObject spinner = GameObject.Instantiate(spinner_pref);
				spinner.transform.parent = level.transform;
				spinner.transform.localPosition = new Vector3(xT * 20 + 0, yT * 20 + 0, 8);

				Spinner spinnerComp = spinner.GetComponent<Spinner>();
				spinnerComp.assignPos(xT, -yT);
				levelComp.pathEntities.Add(spinnerComp);
			}

			else if (name == "jaws")
			{
				GameObject jaw = GameObject.Instantiate(getPrefab(name));
				jaw.transform.parent = level.transform;
				jaw.transform.localPosition = new Vector3(xT * 20 + 0, yT * 20 + 0, 8);

				Jaws jawsComp = jaw.GetComponent<Jaws>();
				jawsComp.assignPos(xT, -yT);
				levelComp.pathEntities.Add(jawsComp);
			}

			else if (name == "dice_blade")
			{
				GameObject blade = GameObject.Instantiate(getPrefab(name));
				blade.transform.parent = level.transform;
				blade.transform.localPosition = new Vector3(xT * 20 + 0, yT * 20 + 0, 15);

				DiceBlade bladeComp = blade.GetComponent<DiceBlade>();
				bladeComp.assignPos(xT, -yT);
				levelComp.pathEntities.Add(bladeComp);
			}

			else if (name.StartsWith("slicer_ctrl"))
			{
				// The controller object is stored in the grid and its first child's
				// SlicerController is collected.
				GameObject sc = GameObject.Instantiate(getPrefab(name));
				sc.transform.parent = level.transform;
				sc.transform.localPosition = new Vector3(xT * 20 + 0, yT * 20 + 0, 15);
				
				levelComp.setTile(xT,-yT,false,false,true,go:sc, flag:"default");
				levelComp.slicerControllers.Add(sc.transform.GetChild(0).GetComponent<SlicerController>());
			}
			else if (name.StartsWith("slicer"))
			{

				// Four names map to two prefabs and a direction; init receives the level and grid
				// cell.
				GameObject slicer = null;
				bool clockwise = true;
				if(name == "slicer_cw")
				{
					slicer = GameObject.Instantiate(getPrefab("slicer_enemy"));
					clockwise = true;
				}
				else if(name == "slicer_ccw")
				{
					slicer = GameObject.Instantiate(getPrefab("slicer_enemy"));
					clockwise = false;
				}

				else if(name == "slicer_angry_cw")
				{
					slicer = GameObject.Instantiate(getPrefab("slicer_enemy_gold"));
					clockwise = true;
				}
				else if(name == "slicer_angry_ccw")
				{
					slicer = GameObject.Instantiate(getPrefab("slicer_enemy_gold"));
					clockwise = false;
				}
				
				slicer.transform.parent = level.transform;
				slicer.transform.localPosition = new Vector3(xT * 20 + 0, yT * 20 + 0, 8);

				slicer.GetComponent<Slicer>().init(levelComp, xT, -yT, clockwise);
			}
			else if (name == "gem_small")// gem
			{
				// Gems are keyed per level and cell as "L" + build index + "X" + column + "Y" +
				// row. A stored 0 means not collected and the gem is spawned; otherwise it is
				// skipped.
				if(PlayerPrefs.GetInt("L" + buildIndex + "X" + xT + "Y" + -yT) == 0)
				{
					GameObject obj = GameObject.Instantiate(getPrefab(name));
					obj.transform.parent = level.transform;
					obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

					obj.GetComponent<Gem>().init(levelComp, xT, -yT, false);
				}
				// The totals count every gem in the map whether or not it was already collected,
				// so totalGemsInLevel is the level maximum.
				totalGemsInGame_debug++;

				levelComp.totalGemsInLevel ++;
			}
			else if (name == "gem")// gem big
			{
				// A big gem reuses the small gem prefab, flagged big in init, and is worth 5 in
				// the totals.
				if(PlayerPrefs.GetInt("L" + buildIndex + "X" + xT + "Y" + -yT) == 0)
				{
					GameObject obj = GameObject.Instantiate(getPrefab("gem_small"));
					obj.transform.parent = level.transform;
					obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 15);

					obj.GetComponent<Gem>().init(levelComp, xT, -yT, true);
				}
				totalGemsInGame_debug += 5;

				levelComp.totalGemsInLevel += 5;
			}
			else if (name == "dog_toy")
			{
				// The toy prefab is chosen from the build index and the toy index from
				// levelParameters.
				GameObject obj = GameObject.Instantiate(DogToyCollectible.getToyPrefabFromLevel(buildIndex));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				obj.GetComponent<DogToyCollectible>().init(levelParameters[buildIndex].indexToy);
			}
			else if (name == "free_gems")
			{
				// Spawned only when GlobalSettings allows free gems, offset one cell right.
				if(GlobalSettings.shouldShowFreeGems())
				{
					GameObject obj = GameObject.Instantiate(getPrefab(name));
					obj.transform.parent = level.transform;
					obj.transform.localPosition = new Vector3(xT * 20 + 20, yT * 20 - 1, 9);
				}
			}
			
			else if (name.StartsWith("bouncing_ball"))
			{
				// The four suffixes set the ball's starting diagonal; any other bouncing_ball name
				// keeps the prefab default.
				GameObject obj = GameObject.Instantiate(getPrefab("bouncing_ball"));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 5);

				BouncingBall ball = obj.GetComponent<BouncingBall>();

				if(name == "bouncing_ball_TL")
				{
					ball.direction = BouncingBall.DIRECTION.UP_LEFT;
				}
				else if(name == "bouncing_ball_TR")
				{
					ball.direction = BouncingBall.DIRECTION.UP_RIGHT;
				}
				else if(name == "bouncing_ball_BR")
				{
					ball.direction = BouncingBall.DIRECTION.DOWN_RIGHT;
				}
				else if(name == "bouncing_ball_BL")
				{
					ball.direction = BouncingBall.DIRECTION.DOWN_LEFT;
				}
			}

			else if (name.StartsWith("cupcake"))
			{
				// All cupcake names share one prefab; cupcake_fast also calls setFast.
				GameObject obj = GameObject.Instantiate(getPrefab("cupcake"));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 5);
				obj.GetComponent<Cupcake>().init(levelComp, xT, -yT);
				levelComp.pathEntities.Add(obj.GetComponent<Cupcake>());

				if(name == "cupcake_fast")
				{
					obj.GetComponent<Cupcake>().setFast();
				}
			}

			else if (name.StartsWith("crusher_cake"))
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 4);
				obj.GetComponent<CrusherCake>().init(levelComp, xT, -yT);
				
				levelComp.crusherCakes.Add(obj.GetComponent<CrusherCake>());
			}

			else if (name == "flame_box" || name =="flame_body" || name =="flame_tip")
			{
				// Flame body and tip get assignPos before rotation; the box is only rotated and
				// offset.
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				if(name == "flame_body" || name =="flame_tip")
				{
					Flame flameComp = obj.GetComponent<Flame>();
					flameComp.assignPos();
				}

				obj.transform.Rotate(new Vector3(0,0,rotate));

				translate(obj, rotate, false);

				if(name == "pipe1")
				{
					PipeEnd end = obj.GetComponent<PipeEnd>();
					end.assignTile(xT, -yT, rotate);
				}
			}

			else if (name == "cloud")
			{
				// Clouds are collected so the level can reach their CloudPlatform components.
				GameObject cloud = GameObject.Instantiate(getPrefab(name));
				cloud.transform.parent = level.transform;
				cloud.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				levelComp.clouds.Add(cloud.GetComponent<CloudPlatform>());
			}

			
			else if (name == "cream_tile" || name == "cream_tile_poison")
			{
				// Both cream tile names use one four-tile prefab; the poison flag comes from the
				// name.
				GameObject block = GameObject.Instantiate(getPrefab("cream 4 tiles"));
				
				block.transform.parent = level.transform;
				block.transform.localPosition = new Vector3(xT * 20, yT * 20, 12);
				block.GetComponent<CreamTileGroup>().init(levelComp, xT, yT, name == "cream_tile_poison");
			}

			else if (name.StartsWith("cream_interior"))
			{
				// If the name ends in "poison", the prefab name drops that suffix and the one
				// character before it; otherwise the full name is the prefab name.
				string prefabName = name.Substring(0, name.Length - (7));
				string suffix = name.Substring(name.Length - (6));
				if(suffix != "poison")
				{
					prefabName = name;
				}
				GameObject block = GameObject.Instantiate(getPrefab(prefabName));

				block.transform.parent = level.transform;
				block.transform.localPosition = new Vector3(xT * 20, yT * 20, 12);
				block.GetComponent<CreamTileGroup>().init(levelComp, xT, yT, suffix == "poison");				
			}

			else if (name.StartsWith("cream_face"))
			{
				// Cream faces share one prefab; the poison flag comes from the exact name
				// cream_face_poison.
				GameObject block = GameObject.Instantiate(getPrefab("cream face"));
				
				block.transform.parent = level.transform;
				block.transform.localPosition = new Vector3(xT * 20, yT * 20, 12);
				block.GetComponent<CreamFaceGroup>().init(levelComp, xT, yT, name == "cream_face_poison", true);
			}

			
			else if (name == "boost_tile")
			{
				GameObject tile = GameObject.Instantiate(getPrefab("boost tile"));
				
				tile.transform.parent = level.transform;
				tile.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
			}

			else if (name == "jellyfish")
			{
				// Build index 49 swaps the jellyfish for the heart_jelly prefab. This branch must
				// stay before the "jelly" prefix test, which would otherwise catch the name.
				if(buildIndex == 49)
				{
					name = "heart_jelly";
				}
				
				GameObject block = GameObject.Instantiate(getPrefab(name));

				block.transform.parent = level.transform;
				block.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				level.GetComponent<Level>().setTile(xT,-yT,false,false,false,go:block, flag:"default");

				block.transform.Rotate(new Vector3(0,0,rotate));

				translate(block, rotate, false);
			}

			else if (name.StartsWith("jelly"))
			{
				// Jelly blocks are stored in the grid before rotation and offset; only the
				// transform changes afterwards.
				GameObject block = GameObject.Instantiate(getPrefab(name));

				block.transform.parent = level.transform;
				block.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				level.GetComponent<Level>().setTile(xT,-yT,false,false,false,go:block, flag:"default");

				block.transform.Rotate(new Vector3(0,0,rotate));

				translate(block, rotate, false);
			}

			else if (name.StartsWith("poison_bottle"))
			{
				// One prefab for all bottles; suffixes 2 and 3 set the timing, anything else keeps
				// the default.
				GameObject block = GameObject.Instantiate(getPrefab("poison_bottle"));

				block.transform.parent = level.transform;
				block.transform.localPosition = new Vector3(xT * 20, yT * 20, 2);

				if(name == "poison_bottle2")
				{
					block.GetComponent<PoisonBottle>().setTiming(2);
				}
				if(name == "poison_bottle3")
				{
					block.GetComponent<PoisonBottle>().setTiming(3);
				}
			}

			else if (name.StartsWith("door"))
			{
				// Doors take their grid cell only after rotation and offset are applied.
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 15);
				
				obj.transform.Rotate(new Vector3(0,0,rotate));

				translate(obj, rotate, false);

				obj.GetComponent<Door>().assignPos(levelComp, xT, -yT);
			}

			// From here the checks are separate ifs rather than part of the else-if chain, so they
			// run for every tile regardless of which earlier branch matched.
			if (name.StartsWith("button"))
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 17);

				DoorButton clicker = obj.GetComponent<DoorButton>();

				levelComp.buttons.Add(clicker);
			}

			if (name.StartsWith("key"))
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				Key key = obj.GetComponent<Key>();

				levelComp.keys.Add(key);
			}
			// Hands get their rotation passed in before the transform is rotated; hand_fork sets
			// the second assign argument.
			if (name == "hand" || name == "hand_fork")
			{
				GameObject obj = GameObject.Instantiate(getPrefab("hand"));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);


				Hand hand = obj.GetComponent<Hand>();
				if(name == "hand_fork")
				{
					hand.assign(rotate, true);
				}
				else
				{
					hand.assign(rotate);
				}

				obj.transform.Rotate(new Vector3(0,0,rotate));
			}

			// Switches and colour tiles share one prefab per kind, with isRed set from the name
			// before init.
			if (name == "red_switch" || name == "blue_switch")
			{

				GameObject obj = GameObject.Instantiate(getPrefab("switch"));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				ColourSwitch s = obj.GetComponent<ColourSwitch>();
				if(name == "red_switch")
				{
					s.isRed = true;
				}
				else
				{
					s.isRed = false;
				}

				levelComp.colourSwitches.Add(s);

				obj.GetComponent<ColourSwitch>().init(levelComp, xT, -yT);
			}
			if (name == "red_tile" || name == "blue_tile")
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				ColourTile t = obj.GetComponent<ColourTile>();
				if(name == "red_tile")
				{
					t.isRed = true;
				}
				else
				{
					t.isRed = false;
				}

				levelComp.colourTiles.Add(t);

				obj.GetComponent<ColourTile>().init(levelComp, xT, -yT);
			}

			// Spikes are only spawned, rotated and offset; they are not registered in any list.
			if (name == "spikes")
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				
				obj.transform.Rotate(new Vector3(0,0,rotate));

				translate(obj, rotate, false);
			}

			// The pad is offset one cell right and stored as the level's dogHousePad, which Update
			// uses for the achievement check.
			if(name == "doghouse_pad")
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));

				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20 + 20, yT * 20, 5);

				levelComp.dogHousePad = obj.GetComponent<DogHousePad>();

				obj.transform.Rotate(new Vector3(0,0,rotate));

				translate(obj, rotate, false);

				// First build of a pad marks the checkpoint reached (1) and saves it; a value
				// already set is left alone.
				if(checkpoints[buildIndex] == 0)
				{
					checkpoints[buildIndex] = 1;
					PlayerPrefs.SetInt("cp" + buildIndex, 1);
					PlayerPrefs.Save();
				}
				// Level 0 is always stored as 2.
				if(buildIndex == 0)
				{
					checkpoints[buildIndex] = 2;
					PlayerPrefs.SetInt("cp" + buildIndex, 2);
					PlayerPrefs.Save();
				}

				levelComp.dogHousePad.setDisplayNumber(buildIndex);
				
				// For the current level the dog starts at the pad. A new dog is raised 9 units
				// when a dog basket was already registered, so the basket tile must come earlier
				// in tile order to take effect.
				if(buildIndex == currentLevelIndex)
				{
					if(!dog)
					{
						GameObject dogObj = GameObject.Instantiate(dog_pref);
						dog = dogObj.GetComponent<DogController>();

						if(levelComp.dogBasket)
						{
							dog.transform.localPosition = new Vector3(xT * 20 + 15 + level.transform.position.x, yT * 20 + 7 + 9, 10);
						}
						else
						{
							dog.transform.localPosition = new Vector3(xT * 20 + 15 + level.transform.position.x, yT * 20 + 7, 10);
						}

					}
					else
					{
						dog.transform.localPosition = new Vector3(xT * 20 + 15 + level.transform.position.x, yT * 20 + 7, 10);
					}

					// Only the current level's pad is activated here.
					obj.GetComponent<DogHousePad>().setActivated(true);
				}

			}

			if(name.StartsWith("boss_cake"))
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));

				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 8);
			}

			// The spawned doghouse is kept on the level as dogHouse.
			if(name == "doghouse")
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				levelComp.dogHouse = obj;

				obj.transform.Rotate(new Vector3(0,0,rotate));

				translate(obj, rotate, false);

			}

			if (name == "dog_basket")
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				levelComp.dogBasket = obj;
			}

			// Flip tiles are shifted half a cell right and mirrored on x when flipped.
			if (name.StartsWith("flip_tile"))
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20  + 10, yT * 20, 10);

				if(flipped)
				{
					Vector3 scale = obj.transform.localScale;
					scale.x *= -1;
					obj.transform.localScale = scale;
				}
			}

			// Speed tiles and clouds are decoration at z 30, rotated and offset.
			if (name == "speed_tile1" || name == "speed_tile2" || name == "speed_cloud1" || name == "speed_cloud2" || name == "speed_cloud3")
			{
				GameObject obj = GameObject.Instantiate(getPrefab(name));
				obj.transform.parent = level.transform;
				obj.transform.localPosition = new Vector3(xT * 20, yT * 20, 30);

				obj.transform.Rotate(new Vector3(0,0,rotate));

				translate(obj, rotate, false);
			}
		}

		// Borders are built only after the last batch, since they depend on every wall cell and
		// cream tile being registered.
		if(allDone)
		{
			createCakeWallTopBorders(levelComp);
		}

		//find all the borders and make them.
		if(allDone)
		{
			CreamTile.generateBorders(levelComp);
		}

		if(allDone)
		{
			return true;
		}
		else
		{
			currentIndex = maxIndex;
			return false;
		}
	}


	/// <summary>
	/// Each frame: stream levels as the dog crosses level edges, check the doghouse pad, move and
	/// shake the camera, then run UI input. Nothing runs until a dog with body parts exists.
	/// </summary>
	void Update()
	{
		if(dog == null)
		{
			return;
		}
		if(dog.bodyParts.Count == 0)
		{
			return;
		}

		if(!inChallenge)
		{
			// Crossing the current level's right edge advances the index, ensures the level after
			// the new one exists and is active, and deactivates the level two behind, leaving
			// three levels active.
			if(dog.transform.position.x - getCurrentLevel().transform.position.x > getCurrentLevel().WIDTH * 20)
			{
				currentLevelIndex ++;

				// Newly streamed levels are created with allAtOnce false, unlike Awake; their
				// challenges are still built at once.
				if(currentLevelIndex + 1 < levelParameters.Length)
				{
					if(getLevel(currentLevelIndex + 1) == null)
					{
						float xPos = getLevel(currentLevelIndex).transform.position.x + getLevel(currentLevelIndex).WIDTH * 20;
						createLevelXml(xPos, currentLevelIndex + 1, false);

						if(levelParameters[currentLevelIndex + 1].challenge != null)
						{
							createLevelXml(xPos, currentLevelIndex + 1, true, true, levelParameters[currentLevelIndex + 1].challengeIsDown);
						}
					}
					getLevel(currentLevelIndex + 1).setActive(true);
				}

				// Example: moving from 5 to 6 activates 7 and deactivates 4.
				if(currentLevelIndex - 2 >= 0)
				{
					getLevel(currentLevelIndex - 2).setActive(false);
				}

				dogHousePassedInLevel = false;
			}
			else if(currentLevelIndex > 0)
			{
				// Going back past the current level's left edge mirrors the forward case: activate
				// the level before, deactivate the one two ahead.
				if(dog.transform.position.x - getCurrentLevel().transform.position.x < 0)
				{
					currentLevelIndex --;
					
					if(currentLevelIndex - 1 >= 0)
					{
						if(getLevel(currentLevelIndex - 1) == null)
						{
							// The previous level is built at x 0 first because its width is only
							// known after loading; it is then moved so its right edge meets the
							// current level's left edge.
							GameObject newLevel = createLevelXml(0, currentLevelIndex - 1, false);
							float x = getCurrentLevel().transform.position.x - getLevel(currentLevelIndex - 1).WIDTH * 20;
							newLevel.transform.position = new Vector3(x, newLevel.transform.position.y, newLevel.transform.position.z);
							
							if(levelParameters[currentLevelIndex - 1].challenge != null)
							{
								GameObject newChallenge = createLevelXml(0, currentLevelIndex - 1, true, true, levelParameters[currentLevelIndex - 1].challengeIsDown);
								newChallenge.transform.position = new Vector3(x, newChallenge.transform.position.y, newChallenge.transform.position.z);
							}
						}
						
						getLevel(currentLevelIndex - 1).setActive(true);
					}
					
					if(currentLevelIndex + 2 < levelParameters.Length)
					{
						getLevel(currentLevelIndex + 2).setActive(false);
					}
				}
			}
		}

		// Reports every doghouse achievement at or below the display number once the dog passes
		// the pad. Example: display number 23 reports 20, 10 and 5.
		if(!dogHousePassedInLevel && getLevel(currentLevelIndex).dogHousePad)
		{
			if(dog.transform.position.x > getLevel(currentLevelIndex).dogHousePad.transform.position.x)
			{
				int displayNumber = LevelSelect.getCheckpointDisplayNumber(currentLevelIndex);
				if(displayNumber >= 50) Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_REACH_DOGHOUSE_50);
				if(displayNumber >= 40) Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_REACH_DOGHOUSE_40);
				if(displayNumber >= 30) Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_REACH_DOGHOUSE_30);
				if(displayNumber >= 20) Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_REACH_DOGHOUSE_20);
				if(displayNumber >= 10) Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_REACH_DOGHOUSE_10);
				if(displayNumber >= 5) Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_REACH_DOGHOUSE_5);
				dogHousePassedInLevel = true;
			}
		}

		//update cam pos

		Vector3 targetCamPos = dog.getCameraCenterPosition();
		

		//Get rid of weird camera spaces at the edges of the world for levels 1 and 50
		if(dog.deadTimer == 0 || dog.deathStep == DogController.DEATH_STEP.RETRACT)
		{
			// The clamps apply only while the dog is alive or in the retract step, so death
			// animations can move the camera freely.
			if(currentLevelIndex == 0)
			{
				if(targetCamPos.x < 255)
				{
					targetCamPos.x = 255;
				}
			}
			
			if(currentLevelIndex == 49)
			{
				if(targetCamPos.x - getCurrentLevel().transform.position.x > 580)
				{
					targetCamPos.x = getCurrentLevel().transform.position.x + 580;
				}
			}
		}

		// The boss pan overrides any dog-based x.
		if(cameraPanForBoss)
		{
			targetCamPos.x = getCurrentLevel().transform.position.x + 380;
		}
		
		// Main levels use a fixed camera height; challenges use the same offset from the challenge
		// level's y.
		targetCamPos.y = -170;
		

		if(inChallenge)
		{
			targetCamPos.y = getCurrentLevel().transform.position.y - 170;

			bool cameraIsAtStartOrEndOfLevel = false;
			
			if(dog.deadTimer == 0 || dog.deathStep == DogController.DEATH_STEP.RETRACT)
			{
				// In a challenge the view is kept inside the level: the camera centre stays at
				// least half a screen from either edge. Example: screen 480 wide, level at x 1000,
				// target 1100 is raised to 1240.
				if(targetCamPos.x - (GlobalSettings.screenWidthInPixels)/2f  < getCurrentLevel().transform.position.x)
				{
					targetCamPos.x = getCurrentLevel().transform.position.x + (GlobalSettings.screenWidthInPixels)/2f;
					cameraIsAtStartOrEndOfLevel = true;
				}
				if(targetCamPos.x + (GlobalSettings.screenWidthInPixels)/2f  > getCurrentLevel().transform.position.x + getCurrentLevel().WIDTH * 20)
				{
					targetCamPos.x = getCurrentLevel().transform.position.x  - (GlobalSettings.screenWidthInPixels)/2f + getCurrentLevel().WIDTH * 20;
					cameraIsAtStartOrEndOfLevel = true;
				}
			}
		}
		
		// Keeps the camera's own depth so only x and y follow the dog.
		targetCamPos.z = Camera.main.transform.position.z;
		
		// For the first six physics ticks the camera jumps straight to the target, so the scene
		// does not open with a pan from the origin.
		if(timer < 6)
		{
			Camera.main.transform.position = targetCamPos;
		}

		// Moves 15 percent of the remaining distance each frame, or 5 percent during the white-out
		// step. Example: 100 units away moves 15, then 12.75.
		float dampeningValue = 0.15f;
		if( (dog.deadTimer > 0) && (dog.deathStep == DogController.DEATH_STEP.WHITE_OUT) )
		{
			dampeningValue = 0.05f;
		}
		float xSpeed = (targetCamPos.x - Camera.main.transform.position.x) * dampeningValue;
		float ySpeed = (targetCamPos.y - Camera.main.transform.position.y) * dampeningValue;
		
		Vector3 pos = new Vector3(xSpeed, 0,0);
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x + xSpeed, Camera.main.transform.position.y + ySpeed, Camera.main.transform.position.z);

		// The shake offset is added after easing, so the next frame's easing starts from the
		// shaken position.
		if(screenShakeXValue > 0 || screenShakeYValue > 0)
		{
			Vector3 shakePos = new Vector3(0,0,0);
			
			// Both axes share the same sine phase from timer, scaled by their own amplitude.
			shakePos.x = UnityEngine.Mathf.Sin(timer * 3.14f/2.8f) * screenShakeXValue;
			shakePos.y = UnityEngine.Mathf.Sin(timer * 3.14f/2.8f) * screenShakeYValue;
			
			Camera.main.transform.position += shakePos;
			
			// Amplitudes fall by 0.15 per frame and stop at zero. Example: a shake of 3 lasts 20
			// frames.
			screenShakeXValue -= 0.15f;
			if(screenShakeXValue < 0)
			{
				screenShakeXValue = 0;
			}
			screenShakeYValue -= 0.15f;
			if(screenShakeYValue < 0)
			{
				screenShakeYValue = 0;
			}
		}
		ui.customUpdate();
		

		if(ui.cogButton.isPressed())
		{
			ui.pauseMenu.open();
		}

		// Escape opens pause unless the checkpoint dialog is open or level select is showing.
		if(Input.GetKeyDown(KeyCode.Escape) && !ui.checkpoint.isOpen() && !ui.levelSelect.gameObject.activeInHierarchy)
		{
			ui.pauseMenu.open();
		}
	}

	/// <summary>
	/// Time.timeScale 0 in pauseGame stops FixedUpdate, so timer stops advancing while paused.
	/// </summary>
	void FixedUpdate()
	{
		timer ++;
	}

	//Hard stop the game.
	public void pauseGame()
	{
		Time.timeScale = 0;
	}

	//Unstop the game.
	public void unpauseGame()
	{
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// A yValue of -1 means none given, and the x amplitude is used for both axes.
	/// </summary>
	public void screenShake(float xValue, float yValue = -1)
	{
		screenShakeXValue = xValue;
		if(yValue == -1)
		{
			screenShakeYValue = screenShakeXValue;
		}
		else
		{
			screenShakeYValue = yValue;
		}
	}
	
	/// <summary>
	/// Rounds to the nearest multiple of 20; Mathf.Round sends halves to the even integer. Example:
	/// 29 gives 20, 30 gives 40, 10 gives 0.
	/// </summary>
	public static Vector2 getGridSnapPosition(float xp, float yp)
	{
		float x = Mathf.Round(xp/20) * 20;
		float y = Mathf.Round(yp/20) * 20;
		
		return new Vector2(x,y);
	}
	
	/// <summary>
	/// Converts world position to tile column and row by truncating toward zero, negating y to the
	/// row convention. Example: (45, -45) gives (2, 2).
	/// </summary>
	public static Vector2 getGridTilePosition(float xp, float yp)
	{
		float x = (int)(xp/20);
		float y = -((int)(yp/20));
		
		return new Vector2(x,y);
	}

	// fix level tile assets to take z rotation and flipping into consideration.
	public void translate(GameObject obj, int rotation, bool flipped, float size = 20)
	{
		// Tiles rotate around their corner, so each rotation is shifted back into its cell: 90
		// moves down, -90 moves right, 180 moves both. Other values get no offset.
		float xVal = 0;
		float yVal = 0;
		if(rotation == 90)
		{
			xVal = 0;
			yVal = -size;
		}
		if(rotation == -90)
		{
			xVal = size;
			yVal = 0;
		}
		if(rotation == 180)
		{
			xVal = size;
			yVal = -size;
		}

		// Flipping adds a further shift. Example: 180 flipped gives (20 - 20, -20) = (0, -20).
		if(flipped)
		{
			if(rotation == 0)
			{
				xVal += size;
				yVal += 0;
			}
			if(rotation == 90)
			{
				xVal += 0;
				yVal += size;
			}
			if(rotation == 180)
			{
				xVal += -size;
				yVal += 0;
			}
			if(rotation == -90)
			{
				xVal += 0;
				yVal += -size;
			}
		}

		

		obj.transform.localPosition += new Vector3(xVal, yVal, 0);
	}

	/// <summary>
	/// Returns the challenge level while inChallenge is set; otherwise the main level at
	/// currentLevelIndex.
	/// </summary>
	public static Level getCurrentLevel()
	{
		if(inChallenge)
		{
			return levels[currentLevelIndex].GetComponent<Level>().challengeLevel;
		}
		return levels[currentLevelIndex].GetComponent<Level>();
	}

	public static ChallengeController getCurrentChallenge()
	{
		return getCurrentLevel().gameObject.GetComponent<ChallengeController>();
	}

	/// <summary>
	/// Returns null for a negative index or a slot with no level built.
	/// </summary>
	public static Level getLevel(int index)
    {
		if(index < 0)
		{
			return null;
		}
        if (levels[index] == null)
        {
            return null;
        }
        return levels[index].GetComponent<Level>();
    }
	

	/// <summary>
	/// Type 1 strips a six-character prefix and uses ground sprites; type 2 strips "back" and uses
	/// background sprites. The number is 1-based and clamped to the last sprite. Example: "back7"
	/// uses backgroundSprites[6].
	/// </summary>
	public GameObject createAutoTile(int type, string name, bool flipped = false)
	{
		string spriteNumber = string.Empty;
		
		Sprite[] tileList = null;
		GameObject tileObj = null;

		if(type == 1)
		{
			spriteNumber = name.Remove(0, 6);
			tileList = groundSprites;
			tileObj = GameObject.Instantiate(tile2_pref);
		}
		if(type == 2)
		{
			spriteNumber = name.Remove(0, 4);
			tileList = backgroundSprites;
			tileObj = GameObject.Instantiate(backTile_pref);
		}

		int spriteIndex = int.Parse(spriteNumber);
		spriteIndex--;
		if(spriteIndex > tileList.Length-1)
			spriteIndex = tileList.Length-1;
		SpriteRenderer rendererComp = (tileObj.GetComponent("SpriteRenderer") as SpriteRenderer);
		rendererComp.sprite = tileList[spriteIndex];
		return tileObj;
	}

	/// <summary>
	/// Creates one cake wall tile and registers it as solid in the grid at row -yT.
	/// </summary>
	public GameObject createCakeWallBackTile(Level level, int xT, int yT, bool forceSingleTile = false)
	{
		GameObject tileObj = Instantiate(tile2_pref);

		SpriteRenderer rendererComp = tileObj.GetComponent<SpriteRenderer>();
		// Colliders stay enabled only for rows 3 to 13 (yT -3 to -13).
		if(yT>-3)
		{
			tileObj.GetComponent<BoxCollider2D>().enabled = false;
		}		
		
		if(yT<-13)
		{
			tileObj.GetComponent<BoxCollider2D>().enabled = false;
		}

		// The row picks the back layer; the theme then picks the sprite within it.
		int layer = -yT;
		// Theme 1 alternates two sprites by column parity.
		if(level.theme == 1)
		{
			int indexX = 0;
			if(xT % 2 == 0)
			{
				indexX = 0;
			}
			else
			{
				indexX = 1;
			}
			rendererComp.sprite = spongeBackLayers[layer].sprites[indexX];
		}
		else if(level.theme == 2)
		{
			// Theme 2 uses sprite 0 three times in four, and otherwise one of sprites 1-3 at
			// random.
			int randomBackgroundTile = 0;
			int randomBackgroundRandom = UnityEngine.Random.Range(0, 4);
			if(randomBackgroundRandom == 0)
			{
				randomBackgroundTile = UnityEngine.Random.Range(1, 4);
			}
			rendererComp.sprite = chocolateBackLayers[layer].sprites[randomBackgroundTile];
		}
		else if(level.theme == 3)
		{
			// Theme 3 cycles through the row's sprites by column.
			int indexX = xT % weddingBackLayers[layer].sprites.Length;
			rendererComp.sprite = weddingBackLayers[layer].sprites[indexX];
		}
		
		level.setTile(xT,-yT,true,forceSingleTile:forceSingleTile,go:tileObj);
		return tileObj;
	}
	
	/// <summary>
	/// Runs over the border cells recorded by Level; it needs every wall tile placed first, which
	/// createLayerXml ensures by calling it only at the end.
	/// </summary>
	void createCakeWallTopBorders(Level level)
	{
		for(int i = 0; i < level.borderTiles.Count ; i ++)
		{
			createCakeWallTopBorder(level, level.borderTiles[i].xT, level.borderTiles[i].yT);
		}
	}

	/// <summary>
	/// Chooses a top-border sprite from the 8-neighbour connectivity of cell (x, y). Neighbours are
	/// judged the same theme unless the previous level exists with a different theme. The first
	/// matching case sets the sprite index, a single-tile cell forces 24, and a cell matching no
	/// case gets no border object.
	/// </summary>
	void createCakeWallTopBorder(Level level, int x, int y)
	{
		//determine layer theme.
		bool borderIsSameTheme = true;
		if(level.index - 1 >= 0 && getLevel(level.index - 1) != null)
		{
			borderIsSameTheme = (getLevel(level.index - 1).theme == level.theme);
		}
		// Here y grows downward, so y - 1 is the row above.
		int flags = 0;
		if(level.getBorderConnected(x - 1, y - 1, borderIsSameTheme)) flags |= TOP_LEFT;
		if(level.getBorderConnected(x, y - 1, borderIsSameTheme)) flags |= TOP;
		if(level.getBorderConnected(x + 1, y - 1, borderIsSameTheme)) flags |= TOP_RIGHT;
		
		if(level.getBorderConnected(x - 1, y, borderIsSameTheme)) flags |= LEFT;
		if(level.getBorderConnected(x + 1, y, borderIsSameTheme)) flags |= RIGHT;
		
		if(level.getBorderConnected(x - 1, y + 1, borderIsSameTheme)) flags |= BOTTOM_LEFT;
		if(level.getBorderConnected(x, y + 1, borderIsSameTheme)) flags |= BOTTOM;
		if(level.getBorderConnected(x + 1, y + 1, borderIsSameTheme)) flags |= BOTTOM_RIGHT;
		
		// Case order matters, since later cases are looser versions of earlier ones. Example: left
		// and right connected with nothing above or below gives 13.
		int indexToSet = -1;
		if(((flags & TOP) == 0) && ((flags & BOTTOM) == 0) && ((flags & LEFT) == 0) && ((flags & RIGHT) == 0))
		{
			indexToSet = 24;
		}
		else if(((flags & LEFT) != 0) && ((flags & RIGHT) != 0) && ((flags & TOP) == 0) && ((flags & BOTTOM) == 0))
		{
			indexToSet = 13;
		}
		else if(((flags & LEFT) != 0) && ((flags & RIGHT) == 0) && ((flags & TOP) == 0) && ((flags & BOTTOM) == 0))
		{
			indexToSet = 18;
		}
		else if(((flags & LEFT) == 0) && ((flags & RIGHT) != 0) && ((flags & TOP) == 0) && ((flags & BOTTOM) == 0))
		{
			indexToSet = RIGHT;
		}
		else if(((flags & TOP) != 0) && ((flags & BOTTOM) != 0) && ((flags & LEFT) == 0) && ((flags & RIGHT) == 0))
		{
			indexToSet = 11;
		}
		else if(((flags & TOP) == 0) && ((flags & BOTTOM) != 0) && ((flags & LEFT) == 0) && ((flags & RIGHT) == 0))
		{
			indexToSet = 15;
		}
		else if(((flags & BOTTOM) == 0) && ((flags & TOP) != 0) && ((flags & LEFT) == 0) && ((flags & RIGHT) == 0))
		{
			indexToSet = 19;
		}
		else if(((flags & LEFT) != 0) && ((flags & RIGHT) != 0) && ((flags & TOP) == 0))
		{
			// With a left and right neighbour, a cell below and nothing above, two in three get
			// 25. The rest get a drip: -1 + 26 + 0..2, which is 25, 26 or 27.
			int chance = UnityEngine.Random.Range(0, 3);
			if(chance == 0)
			{
				bool bellowDrip = level.getBorderConnected (x, y+1, true);

				//add extra dip if bellowDrip is true;
				bool twoBelow = level.getBorderConnected (x, y+2, true);


				int whichDrip = UnityEngine.Random.Range(0, 3);
				indexToSet += (26 + whichDrip);


				// A connected cell below, or two below, can each replace the drip with 29 or 30 at
				// one in three; the two-below check runs last and wins.
				if(bellowDrip)
				{
					chance = UnityEngine.Random.Range(0, 3);
					if(chance == 0)
					{
						indexToSet = 29;
					}
				}

				if(twoBelow)
				{
					chance = UnityEngine.Random.Range(0, 3);
					if(chance == 0)
					{
						indexToSet = 30;
					}
				}
			}
			else
			{
				indexToSet = 25;
			}
		}
		else if(((LEFT & flags) == 0) && ((TOP & flags) == 0) && ((RIGHT & flags) != 0) && ((BOTTOM & flags) != 0))
		{
			indexToSet = 0;
		}
		else if(((RIGHT & flags) == 0) && ((TOP & flags) == 0) && ((LEFT & flags) != 0) && ((BOTTOM & flags) != 0))
		{
			indexToSet = 2;
		}
		else if (((LEFT & flags) != 0) && ((RIGHT & flags) != 0) && ((BOTTOM & flags) == 0))
		{
			indexToSet = 6;
		}
		else if(((LEFT & flags) == 0) && ((BOTTOM & flags) == 0) && ((RIGHT & flags) != 0) && ((TOP & flags) != 0))
		{
			indexToSet = 5;
		}
		else if(((RIGHT & flags) == 0) && ((BOTTOM & flags) == 0) && ((LEFT & flags) != 0) && ((TOP & flags) != 0))
		{
			indexToSet = 7;
		}
		else if(((TOP & flags) != 0) && ((BOTTOM & flags) != 0) && ((LEFT & flags) == 0))
		{
			indexToSet = 3;
		}
		else if(((TOP & flags) != 0) && ((BOTTOM & flags) != 0) && ((RIGHT & flags) == 0))
		{
			indexToSet = 4;
		}
		else if(((LEFT & flags) != 0) && ((TOP & flags) != 0) && ((TOP_LEFT & flags) == 0))
		{
			indexToSet = 23;
		}
		else if(((RIGHT & flags) != 0) && ((TOP & flags) != 0) && ((TOP_RIGHT & flags) == 0))
		{
			indexToSet = 22;
		}

		else if(((RIGHT & flags) != 0) && ((BOTTOM & flags) != 0) && ((BOTTOM_RIGHT & flags) == 0))
		{
			indexToSet = 20;
		}
		else if(((LEFT & flags) != 0) && ((BOTTOM & flags) != 0) && ((BOTTOM_LEFT & flags) == 0))
		{
			indexToSet = 21;
		}

		// Single-tile cells, such as grab tiles, always use sprite 24, overriding the case result.
		if(level.getTile(x,y).singleTile)
		{
			indexToSet = 24;
		}
		
		GameObject tile = null;

		if(indexToSet >= 0)
		{
			tile = Instantiate(tile_top_border_pref);
		}

		if(tile != null && indexToSet >= 0)
		{
			if(level.theme == 1)
			{
				tile.GetComponent<SpriteRenderer>().sprite = sponge_border_sprites[indexToSet];
			}
			else if(level.theme == 2)
			{
				tile.GetComponent<SpriteRenderer>().sprite = chocolate_border_sprites[indexToSet];
			}
			else if(level.theme == 3)
			{
				tile.GetComponent<SpriteRenderer>().sprite = wedding_border_sprites[indexToSet];
			}
		}
		
		if(indexToSet >= 0)
		{
			tile.transform.parent = level.transform;
			// Border tiles sit at z 9, just in front of the wall tiles at z 10.
			tile.transform.localPosition = new Vector3(x * 20, -y * 20, 9);
		}
	}


	/// <summary>
	/// Linear search by GameObject name, skipping empty slots. "-" or an unknown name returns null.
	/// </summary>
	public GameObject getPrefab(string name)
	{
		if(name == "-")
		{
			return null;
		}
		for(int i = 0; i < prefabs.Length; i ++)
		{
			if(prefabs[i] == null)
				continue;
			
			if(prefabs[i].name == name)
			{
				return prefabs[i];
			}
		}
		return null;
	}

	
	/// <summary>
	/// Logs each level's gem total in build order as one comma-separated line, the layout of
	/// totalGemsInLevels. It reads levels[i] for every configured index, so each level object must
	/// already exist.
	/// </summary>
	public void generateLevelParameters()
	{
		string output = string.Empty;
		for(int i = 0; i < levelParameters.Length; i ++)
		{
			Level lvl = levels[i].GetComponent<Level>();
			int gemAmount = lvl.totalGemsInLevel;

			
			
			output += gemAmount;
			if(i < levelParameters.Length - 1)
			{
				output += ",";
			}
		}
		
		output += "\n";
		Debug.Log(output);
	}
}
