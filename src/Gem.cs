using UnityEngine;

/// <summary>
/// Collectable gem (prefab "gem_small"; a big one is the same prefab at twice the size, worth 5).
/// Collected once when any part of the dog's body touches it: the cell is saved so the gem is not
/// spawned again, and the level, total and collected counts are updated and saved.
/// </summary>
public class Gem : MonoBehaviour
{
	private Level level;
	private int xT;
	private int yT;
	private bool big;

	public void init(Level level, int xT, int yT, bool big)
	{
		this.level = level;
		this.xT = xT;
		this.yT = yT;
		this.big = big;
		// Placed at the cell's top-left corner; moved to its centre like keys.
		transform.Translate(new Vector2(10, -10));
		if(big)
		{
			transform.localScale = new Vector3(2, 2, 1);
		}
	}
	private void FixedUpdate()
	{
		DogController dog = GameController.instance.dog;
		if(dog.deadTimer > 0)
		{
			return;
		}
		Vector2 pt = Vector2.zero;
		for(int i = 0; i < dog.bodyParts.Count; i++)
		{
			if(dog.bodyParts[i].collisionWithCircle(transform.position, big ? 16 : 8, ref pt))
			{
				collect();
				return;
			}
		}
	}
	private void collect()
	{
		int value = big ? 5 : 1;
		GameController gc = GameController.instance;
		PlayerPrefs.SetInt("L" + level.index + "X" + xT + "Y" + yT, 1);
		gc.gemsCollectedInLevels[level.index] += value;
		PlayerPrefs.SetInt("gems collected" + level.index, gc.gemsCollectedInLevels[level.index]);
		gc.totalGems += value;
		PlayerPrefs.SetInt("total gems", gc.totalGems);
		GameController.totalGemsCollected += value;
		PlayerPrefs.SetInt("total gems collected", GameController.totalGemsCollected);
		PlayerPrefs.Save();
		gc.ui.gemCount.setStringValue(gc.totalGems.ToString());
		SoundManager.getInstance().playSound("key", 0.7f, false);
		gameObject.SetActive(false);
	}
}
