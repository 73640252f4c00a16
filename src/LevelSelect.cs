/*
 * Shows a popup for choosing the checkpoint to restart from, based on
 * GameController.instance.checkpoints, an array indexed by level. In it, 0 means no checkpoint,
 * any positive value a checkpoint, and 2 one the go button accepts. Left and right move
 * levelSelected between checkpoint levels, and updateGraph redraws the go button, the display
 * number and the gem totals. Go saves the choice under "last cp" and fades into the Game scene.
 * The static helpers convert between level indices and checkpoint numbers.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
	public SimpleButton goButton;
	public SimpleButton rightButton;
	public SimpleButton leftButton;
	public SimpleButton closeButton;

	public GameObject gem;
	public TextComponent gemNumber;
	public Sprite[] whiteNumbers;
	public Sprite[] greyNumbers;
	public Sprite upActiveSprite;
	public Sprite upGreySprite;

	public GameObject symbol;
	public Sprite[] symbolSprites;
	public TextComponent levelNumber;
	private float levelNumberUpPos;
	private float symbolUpPos;
	/// <summary>
	/// This holds a level index, not a checkpoint number. Each open resets it to
	/// lastCheckPointLevel.
	/// </summary>
	private int levelSelected;
	private int openTimer;
	private void Start()
	{
		transform.localPosition = new Vector3(0.0f, 0.0f, 0);
		levelNumberUpPos = levelNumber.transform.localPosition.y;
		gameObject.SetActive(false);
	}
	public void activate()
	{
		if(openTimer == 0)
		{
			openTimer = 1;
			gameObject.SetActive(true);
			Vector3 scale = transform.localScale;
			scale.x = 1.1f;
			scale.y = 1.1f;
			transform.localScale = scale;
			levelSelected = GameController.instance.lastCheckPointLevel;
			updateGraph();
			SoundManager.getInstance().playSound("menu_open", 0.7f, false);
			GameServices.TrackScreenView("Level Select");
		}
	}

	public void deactivate()
	{
		// A popup closed during its open animation must be able to open again.
		openTimer = 0;
		gameObject.SetActive(false);
	}
	private void updateGraph()
	{
		if(GameController.instance.checkpoints[levelSelected] == 2)
		{
			goButton.spriteUp = upActiveSprite;
			goButton.setClickable(true);
		}
		else
		{
			goButton.spriteUp = upGreySprite;
			goButton.setClickable(false);
		}
		goButton.reset();
		goButton.gameObject.GetComponent<SpriteRenderer>().sprite = goButton.spriteUp;
		// Display numbers start at 1. With checkpoints at levels 0, 4 and 9, level 9 shows 3.
		int checkPointNumber = getCheckpointDisplayNumber(levelSelected);
		levelNumber.setStringValue(checkPointNumber.ToString());
		// The gem totals cover every level from this checkpoint to the one before the next.
		int firstLevelInsideCheckpoint = getFirstLevelForCheckpoint(checkPointNumber - 1);
		// The helpers take a zero-based checkpoint. With checkpoints at 0, 4 and 9, display number
		// 2 spans levels 4 to 8.
		int lastLevelInsideCheckpoint = getLastLevelForCheckpoint(checkPointNumber - 1);
		int totalGemsInCheckpoint = 0;
		int totalGemsCollectedInCheckpoint = 0;
		for(int i = firstLevelInsideCheckpoint; i <= lastLevelInsideCheckpoint; ++i)
		{
			totalGemsInCheckpoint += GameController.instance.getTotalGemsInLevel(i);
			// A level with no saved count adds 0.
			totalGemsCollectedInCheckpoint += PlayerPrefs.GetInt("gems collected" + i);
		}
		if(GameController.levelParameters[levelSelected].challenge == null)
		{
			gemNumber.setStringValue("A" + totalGemsCollectedInCheckpoint + "B" + totalGemsInCheckpoint);
		}
		else
		{
			//THIS ASSUMES THERE IS ONLY 1 CHALLENGE PER CHECKPOINT!
			int toyNumber = GameController.levelParameters[levelSelected].indexToy;
			if(DogToyCollectible.getToyCollected(toyNumber))
			{
				gemNumber.setStringValue("A" + totalGemsCollectedInCheckpoint + "B" + totalGemsInCheckpoint + " D");
			}
			else
			{
				gemNumber.setStringValue("A" + totalGemsCollectedInCheckpoint + "B" + totalGemsInCheckpoint + " C");
			}
		}
	}
	private void Update()
	{
		if(openTimer > 0)
		{
			Vector3 scale = transform.localScale;
			scale.x = 1 + (6 - openTimer) / 50.0f;
			scale.y = 1 + (6 - openTimer) / 50.0f;
			openTimer++;
			if(scale.x <= 1)
			{
				openTimer = 0;
				scale.x = 1;
				scale.y = 1;
			}
			transform.localScale = scale; 
		}
		if(closeButton.isPressed())
		{
			deactivate();
			GameController.instance.unpauseGame();
		}
		if(goButton.isPressed())
		{
			// Only the saved preference is cleared here; the field on GameController keeps its
			// value.
			if(GameController.instance.singleLifeCompleteIsOn == 1)
			{
				PlayerPrefs.SetInt("singleLifeCompleteIsOn", 0);
				PlayerPrefs.Save();
			}
			GameController.instance.lastCheckPointLevel = levelSelected;
			PlayerPrefs.SetInt("last cp", levelSelected);
			PlayerPrefs.Save();
			GameController.instance.transition.fadeIn("Game", true, true, 0.08f);
		}
		if(rightButton.isPressed())
		{
			// Right does nothing when no later level is marked 2. Otherwise the loop skips entries
			// of 0 and can stop on a checkpoint not marked 2, which shows a greyed go button.
			if(isLast(levelSelected))
			{
				return;
			}
			if(levelSelected < GameController.instance.checkpoints.Length - 1)
			{
				do
				{
					levelSelected++;
				}
				while(GameController.instance.checkpoints[levelSelected] == 0);
				updateGraph();
			}
		}
		if(leftButton.isPressed())
		{
			if(isFirst(levelSelected))
			{
				return;
			}
			if(levelSelected > 0)
			{
				do
				{
					levelSelected--;
				}
				while(GameController.instance.checkpoints[levelSelected] == 0 && levelSelected > 0);
				updateGraph();
			}
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			deactivate();
			GameController.instance.unpauseGame();
		}
	}
	/// <summary>
	/// Counts the checkpoint levels strictly before level, plus one, so the result does not depend
	/// on whether level itself is a checkpoint.
	/// </summary>
	public static int getCheckpointDisplayNumber(int level)
	{
		int cpDisplay = 1;
		for(int i = 0; i < level; ++i)
		{
			if(GameController.instance.checkpoints[i] > 0)
			{
				cpDisplay++;
			}
		}
		return cpDisplay;
	}
	public static int getFirstLevelForCheckpoint(int cp)
	{
		int found = 0;
		int level = 0;
		// The loop stops one level past the checkpoint numbered cp, counting from zero, and
		// returns that checkpoint's level. If the array runs out first, the last index is
		// returned.
		while(found <= cp)
		{
			if(GameController.instance.checkpoints[level] > 0)
			{
				found++;
			}
			level++;
			if(level > GameController.instance.checkpoints.Length - 1)
			{
				return level - 1;
			}
		}
		return level - 1;
	}
	/// <summary>
	/// The level before the next checkpoint found; without one, the checkpoint's own level.
	/// </summary>
	public static int getLastLevelForCheckpoint(int cp)
	{
		int first = getFirstLevelForCheckpoint(cp);
		for(int i = first + 1; i < GameController.instance.checkpoints.Length; ++i)
		{
			if(GameController.instance.checkpoints[i] > 0)
			{
				return i - 1;
			}
		}
		return first;
	}
	private bool isLast(int level)
	{
		// Only entries marked 2 count here and in isFirst. Later checkpoints with other positive
		// values do not stop this from returning true.
		for(int i = level + 1; i < GameController.instance.checkpoints.Length; ++i)
		{
			if(GameController.instance.checkpoints[i] == 2)
			{
				return false;
			}
		}
		return true;
	}
	private bool isFirst(int level)
	{
		for(int i = level - 1; i >= 0; --i)
		{
			if(GameController.instance.checkpoints[i] == 2)
			{
				return false;
			}
		}
		return true;
	}
}
