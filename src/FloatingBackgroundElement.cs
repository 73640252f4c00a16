/*
 * Makes a background object bob around its starting height, with each object in the level's list
 * moving opposite to its neighbours. init must run before Start. It inserts the object into the
 * level's list, kept in order of x position, and Start reads the object's index there to pick its
 * phase.
 */
using UnityEngine;
public class FloatingBackgroundElement : MonoBehaviour
{
	private float startPosY;
	private Level level;
	private int timer;
	private int index;
	private void Start()
	{
		startPosY = transform.position.y;
		index = level.floatingBackgroundObjects.IndexOf(gameObject);
	}
	public void init(Level l)
	{
		level = l;
		int j = 0;
		while(j <= level.floatingBackgroundObjects.Count - 1 &&
		      transform.position.x > level.floatingBackgroundObjects[j].transform.position.x)
		{
			j++;
		}
		level.floatingBackgroundObjects.Insert(j, gameObject);
	}
	private void FixedUpdate()
	{
		timer++;
		float bobOffset = 0;
		if(index % 2 == 0)
		{
			// The amplitude is 2 units. With timer/20 inside the cosine, one full bob takes about
			// 126 ticks.
			bobOffset = -Mathf.Cos(timer / 20.0f) * 2.0f;
		}
		else
		{
			bobOffset = Mathf.Cos(timer / 20.0f) * 2.0f;
		}
		transform.position = new Vector3(transform.position.x, startPosY + bobOffset, transform.position.z);
	}
}
