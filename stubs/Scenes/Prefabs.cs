// Stand-in for the Unity prefab assets the Game scene's GameController links to: the dog and its body pieces, the
// ground, border, metal, background and mine tiles, the spinner, the particle pools, the star field, the dog toys and
// every prefab that GameController.getPrefab is asked for (TilePrefabs.cs), with blank art.
// Tiles are placed at the top-left corner of their 20-unit cell, so their colliders are offset to the cell.
// Layers: 0 holds what the probes of the dog and the enemies must see, 8 the dog, 2 the rest (decor, pickups,
// particles), which the queries without a mask skip too.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	private const int GROUND = 0;
	private const int DOG = 8;
	private const int DECOR = 2;
	private static readonly LayerMask groundMask = 1 << GROUND;
	private static readonly LayerMask groundAndDogMask = (1 << GROUND) | (1 << DOG);

	private static List<GameObject> named;
	private static GameObject[] toys;
	private static GameObject tile2, topBorder, metalTile, backTile, mine, dog, spinner, particles, starfield;
	private static GameObject legs, outlineMid, outlineEnd, topMid, topEnd;

	public static void Fill(GameController gc)
	{
		if(named == null)
		{
			Player.assetMode = true;
			buildGameFieldPrefabs();
			buildNamedPrefabs();
			Player.assetMode = false;
		}
		gc.prefabs = named.ToArray();
		gc.dogToys_prefabs = toys;
		gc.tile2_pref = tile2;
		gc.tile_top_border_pref = topBorder;
		gc.tile_metal_pref = metalTile;
		gc.backTile_pref = backTile;
		gc.mine_pref = mine;
		gc.dog_pref = dog;
		gc.spinner_pref = spinner;
		gc.particles_pref = particles;
		gc.starfield_pref = starfield;
		gc.dogLegs = legs;
		gc.dogBodyOultineMid = outlineMid;
		gc.dogBodyOultineEnd = outlineEnd;
		gc.dogBodyTopMid = topMid;
		gc.dogBodyTopEnd = topEnd;

		gc.sponge_border_sprites = Art.Sprites(31);
		gc.chocolate_border_sprites = Art.Sprites(31);
		gc.wedding_border_sprites = Art.Sprites(31);
		gc.spongeBackLayers = backLayers();
		gc.chocolateBackLayers = backLayers();
		gc.weddingBackLayers = backLayers();
		gc.mineSprites = Art.Sprites(6);
		gc.metalTileSprites = Art.Sprites(16);
		gc.backgroundSprites = Art.Sprites(8);
		// groundSprites, the dog body sprites and the four materials.
		Art.Fill(gc);
	}

	// One entry per row of a level (16 rows), four sprites each (theme 2 picks among 4).
	private static GameController.TILES_BACK_LAYER[] backLayers()
	{
		GameController.TILES_BACK_LAYER[] rows = new GameController.TILES_BACK_LAYER[16];
		for(int i = 0; i < rows.Length; i++)
		{
			rows[i] = new GameController.TILES_BACK_LAYER { sprites = Art.Sprites(4) };
		}
		return rows;
	}

	private static void buildGameFieldPrefabs()
	{
		// Ground: grabbable (untagged, no Tile), and tagged "normal wall" so that paint splats stick to it.
		tile2 = cell("tile2", "normal wall");
		topBorder = sprite("tile top border", null, 0, 0, DECOR);
		metalTile = cell("metal tile", "metal");
		backTile = sprite("back tile", null, 0, 0, DECOR);
		// Placed at the cell centre.
		mine = sprite("mine", null, 0, 0, GROUND, "deadly");
		box(mine, 20, 20, 0, 0);

		legs = sprite("dog legs", null, 0, 0, DOG);
		outlineMid = sprite("dog body outline mid", null, 0, 0, DOG);
		outlineEnd = sprite("dog body outline end", null, 0, 0, DOG);
		// A segment grows along its local y from its start (localScale.y = length); only the top mid collides.
		topMid = sprite("dog body top mid", null, 0, 0, DOG, "dog body");
		box(topMid, DogController.MID_SIZE, 1, 0, 0.5f);
		topEnd = sprite("dog body top end", null, 0, 0, DOG);

		dog = buildDog();
		spinner = buildSpinner();
		particles = buildParticles();
		starfield = obj("starfield", null, 0, 0, DECOR);
		add<StarField>(starfield);

		toys = new GameObject[15];
		for(int i = 0; i < toys.Length; i++)
		{
			toys[i] = buildToy(i);
		}
	}

	// The head: a kinematic body moved with MovePosition, tagged "dog body" like the segments.
	private static GameObject buildDog()
	{
		GameObject g = sprite("dog", null, 0, 0, DOG, "dog body");
		Rigidbody2D body = g.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		body.gravityScale = 0;
		g.AddComponent<CircleCollider2D>().radius = 5;
		DogController d = g.AddComponent<DogController>();
		d.impactSprites = Art.Sprites(8);
		d.deathSprites = Art.Sprites(30);
		Art.Fill(d);
		d.groundCollisionMask = groundAndDogMask;
		// The probe pair, rotated with the head (0 degrees = up): 5 units to each side, 8 ahead of its origin.
		d.colliders_pref = obj("dog colliders", null, 0, 0);
		obj("col left", d.colliders_pref.transform, -5, 8).tag = "col left";
		obj("col right", d.colliders_pref.transform, 5, 8).tag = "col right";
		return g;
	}

	private static GameObject buildSpinner()
	{
		GameObject g = sprite("spinner", null, 0, 0, DECOR);
		Spinner s = add<Spinner>(g);
		s.groundCollisionMask = groundMask;
		s.colliderTop = obj("colliderTop", g.transform, 0, 9).transform;
		s.colliderBottom = obj("colliderBottom", g.transform, 0, -9).transform;
		s.colliderRight = obj("colliderRight", g.transform, 9, 0).transform;
		s.colliderLeft = obj("colliderLeft", g.transform, -9, 0).transform;
		return g;
	}

	private static GameObject buildToy(int index)
	{
		GameObject g = obj("dog toy " + index, null, 0, 0);
		// Start moves it to the cell centre.
		box(g, 20, 20, 0, 0);
		DogToyCollectible t = tile<DogToyCollectible>(g, false, false, 0);
		t.toy = sprite("toy", g.transform, 0, 0, DECOR);
		t.glow = sprite("glow", g.transform, 0, 0, DECOR);
		return g;
	}

	// Pool sources in the numbers the callers index; sprite pools make repeat objects per sprite.
	private static GameObject buildParticles()
	{
		GameObject g = obj("particles", null, 0, 0, DECOR);
		Particles p = g.AddComponent<Particles>();
		p.waferDebrisSprites = Art.Sprites(1);
		p.acidDropSprites = Art.Sprites(1);
		p.lightningSprites = Art.Sprites(1);
		p.smallLeafSprites = Art.Sprites(1);
		p.bigLeafSprites = Art.Sprites(2);
		p.smallPetalSprites = Art.Sprites(1);
		p.bigPetalSprites = Art.Sprites(4);
		p.pinkHeartSprites = Art.Sprites(1);
		p.blueHeartSprites = Art.Sprites(1);
		p.starFiledSprites = Art.Sprites(4);
		// Paint blobs: thrown with physics, they splat on what they touch (trigger), and drip on the dog.
		p.globulePrefs = particlePrefs("globule", 3, 2, 150, false, false, true);
		p.dropletPrefs = particlePrefs("droplet", 3, 2, 0, true, false, false);
		p.topDropletPrefs = particlePrefs("top droplet", 3, 2, 0, true, false, false);
		p.sideDropletPrefs = particlePrefs("side droplet", 3, 2, 0, true, false, false);
		p.splatPrefs = particlePrefs("splat", 3, 2, 90, true, false, false);
		p.crusherSplatPrefs = particlePrefs("crusher splat", 3, 2, 90, true, false, false);
		p.sparklePrefs = particlePrefs("sparkle", 2, 2, 0, false, true, false);
		p.pinkHeartSmokePrefs = particlePrefs("pink heart smoke", 1, 2, 0, false, true, false);
		p.blueHeartSmokePrefs = particlePrefs("blue heart smoke", 1, 2, 0, false, true, false);
		p.standDebrisPrefs = particlePrefs("stand debris", 2, 2, 120, false, false, false);
		p.bossCrumblePrefs = particlePrefs("boss crumble", 1, 2, 0, false, true, false);
		p.starPrefs = particlePrefs("star", 1, 2, 0, false, true, false);
		return g;
	}

	private static GameObject[] particlePrefs(string name, int count, int frameRateDivider, int lifeTime, bool stopOnEnd, bool destroyOnEnd, bool paint)
	{
		GameObject[] a = new GameObject[count];
		for(int i = 0; i < count; i++)
		{
			a[i] = sprite(name + " " + i, null, 0, 0, DECOR);
			AnimatedParticle ap = a[i].AddComponent<AnimatedParticle>();
			ap.sprites = Art.Sprites(8);
			ap.frameRateDivider = frameRateDivider;
			ap.lifeTime = lifeTime;
			ap.stopOnEnd = stopOnEnd;
			ap.destroyOnEnd = destroyOnEnd;
			ap.size = i + 1;
			ap.velicityDamp = 0.95f;
			if(paint)
			{
				ap.createsSplat = true;
				ap.createsDropLet = true;
				CircleCollider2D c = a[i].AddComponent<CircleCollider2D>();
				c.radius = 2;
				c.isTrigger = true;
			}
		}
		return a;
	}

	// Building blocks. Art is filled on every component added through add/tile/sprite.

	private static GameObject obj(string name, Transform parent, float x, float y, int layer = GROUND, string tag = null)
	{
		GameObject g = new GameObject(name);
		g.layer = layer;
		if(tag != null)
		{
			g.tag = tag;
		}
		if(parent != null)
		{
			g.transform.SetParent(parent, false);
		}
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	private static GameObject sprite(string name, Transform parent, float x, float y, int layer = GROUND, string tag = null)
	{
		GameObject g = obj(name, parent, x, y, layer, tag);
		add<SpriteRenderer>(g);
		return g;
	}

	private static T add<T>(GameObject g) where T : Component
	{
		T c = g.AddComponent<T>();
		Art.Fill(c);
		return c;
	}

	private static BoxCollider2D box(GameObject g, float w, float h, float x, float y)
	{
		BoxCollider2D b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h);
		b.offset = new Vector2(x, y);
		return b;
	}

	// A one-cell tile with a sprite and a collider covering its cell from the top-left corner where it is placed; the
	// offset stays right after GameController's Rotate + translate.
	private static GameObject cell(string name, string tag = null)
	{
		GameObject g = sprite(name, null, 0, 0, GROUND, tag);
		box(g, 20, 20, 10, -10);
		return g;
	}

	// A Tile script with the surface the dog's probe reads: the highest priority touched wins; solid ones stop the
	// head, grabbable ones hold it.
	private static T tile<T>(GameObject g, bool solid, bool grab, int priority, bool outsideReposition = true) where T : Tile
	{
		T t = add<T>(g);
		t.properties = new Tile.SURFACE_PROPERTIES { solid = solid, grabTile = grab, priority = priority, outsideReposition = outsideReposition };
		return t;
	}
}
