/*
 * Keeps a single shared set of pooled particle objects, created lazily from a prefab the first
 * time one is asked for. Init fills every pool array up front, either with bare sprite objects or
 * prefab copies, all left inactive. Each array is split into groups of repeat slots, one group per
 * source sprite or prefab. addParticle activates a free slot in one group, and removeParticle
 * deactivates it again so it can be reused. The group size for each array is stored in repeats,
 * keyed by the array's first object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Particles : MonoBehaviour
{
	public Sprite[] waferDebrisSprites;
	
	public GameObject[] waferDebrisParticles;

	public Sprite[] acidDropSprites;
	
	public GameObject[] acidDropParticles;

	public Sprite[] lightningSprites;
	
	public GameObject[] lightningParticles;

	public GameObject[] globulePrefs;

	public GameObject[] globuleParticles;

	public GameObject[] dropletPrefs;

	public GameObject[] dropletParticles;

	public GameObject[] topDropletPrefs;
	
	public GameObject[] topDropletParticles;

	public GameObject[] sideDropletPrefs;
	
	public GameObject[] sideDropletParticles;

	public GameObject[] splatPrefs;

	public GameObject[] splatParticles;

	public GameObject[] crusherSplatPrefs;
	
	public GameObject[] crusherSplatParticles;

	public GameObject[] sparklePrefs;

	public GameObject[] sparkleParticles;

	public Sprite[] smallLeafSprites;
	
	public GameObject[] smallLeafParticles;
	
	public Sprite[] bigLeafSprites;
	
	public GameObject[] bigLeafParticles;

	public Sprite[] smallPetalSprites;

	public GameObject[] smallPetalParticles;
	
	public Sprite[] bigPetalSprites;
	
	public GameObject[] bigPetalParticles;

	public Sprite[] pinkHeartSprites;

	public GameObject[] pinkHeartParticles;

	public Sprite[] blueHeartSprites;

	public GameObject[] blueHeartParticles;

	public GameObject[] pinkHeartSmokePrefs;
	
	public GameObject[] pinkHeartSmokeParticles;

	public GameObject[] blueHeartSmokePrefs;

	public GameObject[] blueHeartSmokeParticles;

	public GameObject[] standDebrisPrefs;

	public GameObject[] standDebrisParticles;

	public GameObject[] bossCrumblePrefs;

	public GameObject[] bossCrumbleParticles;

	public GameObject[] starPrefs;

	public GameObject[] starParticles;

	public Sprite[] starFiledSprites;
	
	public GameObject[] starFieldParticles;

	/// <summary>
	/// Stays null until getSharedInstance first runs.
	/// </summary>
	public static Particles instance;

	/// <summary>
	/// Maps the first object of each pool array to that pool's group size, so addParticle can find
	/// the group bounds from the array alone.
	/// </summary>
	private Dictionary<GameObject, int> repeats = new Dictionary<GameObject, int>();
	
	public static Particles getSharedInstance()
	{
		if (instance == null)
		{
			// Init runs only on this first creation, so the pools are built once per shared
			// instance.
			instance = Instantiate(GameController.instance.particles_pref).GetComponent<Particles>();

			instance.Init();
		}

		return instance;
	}

	public void Init()
	{
		addSpriteToPool("wafer debris", ref waferDebrisParticles, waferDebrisSprites, 40);
		
		addSpriteToPool("acid drop", ref acidDropParticles, acidDropSprites, 40, false);

		addSpriteToPool("lightning", ref lightningParticles, lightningSprites, 20, false);
		
		addPrefToPool(ref globuleParticles, globulePrefs, 20);

		addPrefToPool(ref dropletParticles, dropletPrefs, 12, false);
		
		addPrefToPool(ref topDropletParticles, topDropletPrefs, 12, false);

		addPrefToPool(ref sideDropletParticles, sideDropletPrefs, 12, false);

		addPrefToPool(ref splatParticles, splatPrefs, 30, false);

		addPrefToPool(ref crusherSplatParticles, crusherSplatPrefs, 5, false);

		addPrefToPool(ref sparkleParticles, sparklePrefs, 10, false);
		
		addSpriteToPool("small leaf", ref smallLeafParticles, smallLeafSprites, 8);
		
		addSpriteToPool("big leaf", ref bigLeafParticles, bigLeafSprites, 4);
		
		addSpriteToPool("small petal", ref smallPetalParticles, smallPetalSprites, 2);
		
		addSpriteToPool("big petal", ref bigPetalParticles, bigPetalSprites, 3);

		addSpriteToPool("pink heart", ref pinkHeartParticles, pinkHeartSprites, 6, false);

		addSpriteToPool("blue heart", ref blueHeartParticles, blueHeartSprites, 6, false);

		addPrefToPool(ref pinkHeartSmokeParticles, pinkHeartSmokePrefs, 20, false);

		addPrefToPool(ref blueHeartSmokeParticles, blueHeartSmokePrefs, 20, false);

		addPrefToPool(ref standDebrisParticles, standDebrisPrefs, 2);

		addPrefToPool(ref bossCrumbleParticles, bossCrumblePrefs, 25, false);

		addPrefToPool(ref starParticles, starPrefs, 6, false);
		
		addSpriteToPool("star field", ref starFieldParticles, starFiledSprites, 80, false);
	}

	/// <summary>
	/// Puts sprite j's copies in slots j*repeat up to j*repeat+repeat-1; for example, 3 sprites
	/// with repeat 40 gives 120 slots, and sprite 1 fills slots 40 to 79. The sprites array needs
	/// at least one entry, since the group size is stored under particles[0].
	/// </summary>
	public void addSpriteToPool(string name, ref GameObject[] particles, Sprite[] sprites, int repeat, bool physics = true)
	{
		particles = new GameObject[sprites.Length * repeat];

		for (int j = 0; j < sprites.Length; j++)
		{
			for (int i = 0; i < repeat; i++)
			{
				GameObject go = new GameObject("particle " + name + j + " " + i);
				
				SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
				
				sr.sprite = sprites[j];

				if (physics)
				{
					// Only physics pools get a body, with a gravity scale of 30, so those
					// particles fall on their own once activated.
					Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
					
					rb.gravityScale = 30;
				}

				go.SetActive(false);
				
				particles[(j * repeat) + i] = go;
				
				// Stored each time through the loop, always under the same key, so the last write
				// wins with the same value.
				repeats[particles[0]] = repeat;
			}
		}
	}

	public void addPrefToPool(ref GameObject[] particles, GameObject[] prefs, int repeat, bool physics = true)
	{
		particles = new GameObject[prefs.Length * repeat];
		
		for (int j = 0; j < prefs.Length; j++)
		{
			for (int i = 0; i < repeat; i++)
			{
				GameObject go = Instantiate(prefs[j]);
				
				// Parks each copy at one fixed spot before deactivating it, so a copy starts there
				// until addParticle moves it.
				go.transform.position = new Vector3(-50, 100, 0);

				go.SetActive(false);

				if (physics)
				{
					Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
					
					rb.gravityScale = 30;
				}

				particles[(j * repeat) + i] = go;
				
				repeats[particles[0]] = repeat;
			}
		}
	}

	/// <summary>
	/// Checks only group index and takes its first inactive slot; returns null when every slot in
	/// the group is in use, and callers must handle that.
	/// </summary>
	public GameObject addParticle(GameObject[] list, int index, Vector3 pos, Transform transformParent = null)
	{
		int repeat = repeats[list[0]];

		// offset by index * repeat
		for (int k = index * repeat; k < index * repeat + repeat; k++)
		{
			if (!list[k].activeInHierarchy)
			{
				// Sets the parent before the position; a null parent leaves the particle at the
				// scene root.
				list[k].transform.parent = transformParent;

				list[k].transform.position = pos;

				list[k].SetActive(true);

				return list[k];
			}
		}

		return null;
	}

	/// <summary>
	/// Works like the other overload, but also reports the group's oldest live particle when the
	/// group is nearly full. Every active object in the group needs an AnimatedParticle component.
	/// </summary>
	public GameObject addParticle(GameObject[] list, int index, Vector3 pos, Transform transformParent, out int warning)
	{
		warning = -1;

		int repeat = repeats[list[0]];

		int liveCount = 0;
		
		int longestTime = -1;
		
		int longestIndex = -1;

		// offset by index * repeat
		for (int k = index * repeat; k < index * repeat + repeat; k++)
		{
			// The live count and oldest timer are taken before the new particle is activated.
			if (list[k].activeInHierarchy)
			{
				liveCount++;
				
				int time = list[k].GetComponent<AnimatedParticle>().timer;
				
				if (time > longestTime)
				{
					longestTime = time;
					
					longestIndex = k;
				}
			}
		}

		for (int k = index * repeat; k < index * repeat + repeat; k++)
		{
			if (!list[k].activeInHierarchy)
			{
				list[k].transform.parent = transformParent;
				
				list[k].transform.position = pos;
				
				list[k].SetActive(true);

				// With repeat 20, a warning is set when 18 or more were already live; warning is
				// then the list slot with the highest timer. If no slot is free, the method
				// returns null and warning stays -1.
				if (liveCount > repeat - 3)
				{
					warning = longestIndex;
				}

				return list[k];
			}
		}

		return null;
	}

	/// <summary>
	/// Detaching the particle from its parent keeps it from being carried along with, or removed
	/// with, a parent it was attached to in addParticle.
	/// </summary>
	public void removeParticle(GameObject particle)
	{
		particle.transform.parent = null;

		particle.SetActive(false);
	}
}
