// Stand-in for the prefab assets of GameController.prefabs, found by name by GameController.getPrefab: the names the
// scripts ask it for and the tile names the level files use, with the components, children, tags,
// colliders and field values their scripts read.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	private static readonly string[] colours = { "blue", "green", "pink", "yellow" };

	private static void buildNamedPrefabs()
	{
		named = new List<GameObject>();

		// Plain pieces: art only (decor, z-ordered), or a cell collider with a tag.
		foreach(string n in new[] { "doghouse", "dog_basket", "clang", "sparkler_stick" })
		{
			prefab(sprite(n, null, 0, 0, DECOR));
		}
		prefab(cell("spikes", "deadly"));
		foreach(string n in new[] { "dicer_tile_mid1", "dicer_tile_mid2", "dicer_tile_end", "dicer_tile_corner" })
		{
			prefab(cell(n));
		}
		foreach(string n in new[] { "speed_tile1", "speed_tile2", "speed_cloud1", "speed_cloud2", "speed_cloud3" })
		{
			add<SpeedTile>(prefab(sprite(n, null, 0, 0, DECOR)));
		}
		add<Gem>(prefab(sprite("gem_small", null, 0, 0, DECOR)));
		add<Spaceship>(prefab(sprite("spaceship", null, 0, 0, DECOR)));
		add<CreamBorderTile>(prefab(sprite("cream tile border", null, 0, 0, DECOR)));
		add<DiceBlade>(prefab(sprite("dice_blade", null, 0, 0, DECOR)));
		add<Sparkler>(prefab(sprite("sparkler_flame", null, 0, 0, DECOR)));
		add<RollingPin>(prefab(sprite("rolling_pin", null, 0, 0, DECOR)));
		foreach(string n in new[] { "flame_body", "flame_tip" })
		{
			add<Flame>(prefab(cell(n, "deadly")));
		}
		foreach(string n in new[] { "red_tile", "blue_tile" })
		{
			add<ColourTile>(prefab(cell(n)));
		}
		tile<ColourSwitch>(prefab(cell("switch")), true, true, 2);
		GameObject boost = prefab(cell("boost tile"));
		tile<BoostTile>(boost, false, false, 0).explosion = sprite("explosion", boost.transform, 10, -10, DECOR);

		GameObject flameBox = prefab(cell("flame_box"));
		add<FlameBox>(flameBox).ignition = sprite("ignition", flameBox.transform, 0, 0, DECOR);

		// Placed at the cell centre.
		GameObject trigger = prefab(obj("rolling_pin_trigger", null, 0, 0));
		box(trigger, 20, 20, 0, 0);
		tile<RollingPinTrigger>(trigger, false, false, 0);

		buildPipes();
		buildPads();
		buildEnemies();
		buildCream();
		buildColouredPieces();
		buildOthers();
		buildBossCake();
	}

	// Adds a built prefab to GameController.prefabs.
	private static GameObject prefab(GameObject g)
	{
		named.Add(g);
		return g;
	}

	// Pipe pieces are teleporters: the dog's probe may touch either piece of a mouth, checkTeleporter then finds the end.
	// The collider fills only the back of the cell (local x 14..20): the exit point is at local (10, -20) and a segment
	// leaving it must not touch its own pipe, or the dog is stuck at the exit.
	private static void buildPipes()
	{
		foreach(string n in new[] { "pipe1", "pipe_red1" })
		{
			GameObject g = prefab(pipe(n));
			PipeEnd end = add<PipeEnd>(g);
			end.smallCountdown = sprite("smallCountdown", g.transform, 10, -10, DECOR);
			end.isRed = n == "pipe_red1";
		}
		prefab(pipe("pipe2"));
		GameObject red2 = prefab(pipe("pipe_red2"));
		GameObject bone = sprite("bone symbol", red2.transform, 10, -10, DECOR);
		bone.GetComponent<SpriteRenderer>().enabled = false;
		add<BoneSymbolOnPipe>(bone);
	}

	private static GameObject pipe(string name)
	{
		GameObject g = sprite(name, null, 0, 0, GROUND, "teleporter");
		box(g, 6, 20, 17, -10);
		return g;
	}

	// The pads span two cells (their own and the one on their left), placed at the boundary between them; the dog lands
	// on them without being pulled sideways.
	private static void buildPads()
	{
		GameObject pad = prefab(sprite("doghouse_pad", null, 0, 0));
		box(pad, 40, 20, 0, -10);
		tile<DogHousePad>(pad, true, true, 2, false).number = add<TextComponent>(obj("number", pad.transform, -5, 10, DECOR));

		GameObject free = prefab(sprite("free_gems", null, 0, 0));
		box(free, 40, 20, 0, -9);
		tile<FreeGemsPad>(free, true, true, 2, false).sign = sprite("sign", free.transform, 0, 20, DECOR);
	}

	private static void buildEnemies()
	{
		// Moving things with bodies, centred on their position.
		GameObject ball = prefab(sprite("bouncing_ball", null, 0, 0, DECOR, "bouncing ball"));
		body(ball, 8);
		add<BouncingBall>(ball);

		GameObject hand = prefab(sprite("hand", null, 0, 0, GROUND, "deadly"));
		body(hand, 7);
		Hand h = add<Hand>(hand);
		h.knifeCenter = obj("knifeCenter", hand.transform, 0, -8).transform;
		h.handCenter = obj("handCenter", hand.transform, 0, 0).transform;

		foreach(string n in new[] { "jellyfish", "heart_jelly" })
		{
			GameObject g = prefab(sprite(n, null, 0, 0, GROUND, "deadly"));
			body(g, 7);
			Jellyfish j = add<Jellyfish>(g);
			j.groundCollisionMask = groundMask;
			j.lightningsTall = new Transform[7];
			j.lightningsShort = new Transform[7];
			for(int i = 0; i < 7; i++)
			{
				j.lightningsTall[i] = obj("lightning tall " + i, g.transform, (i - 3) * 4, -16).transform;
				j.lightningsShort[i] = obj("lightning short " + i, g.transform, (i - 3) * 4, -10).transform;
			}
		}

		GameObject bomb = prefab(obj("cherry_bomb", null, 0, 0, GROUND, "cherry bomb"));
		body(bomb, 9);
		CherryBomb cb = tile<CherryBomb>(bomb, true, false, 2);
		cb.collisionMask = groundMask;
		cb.bomb = sprite("bomb", bomb.transform, 0, 0, DECOR);
		cb.wick = sprite("wick", bomb.transform, 0, 8, DECOR);
		cb.ignition = sprite("ignition", bomb.transform, 0, 10, DECOR);
		cb.explosion = sprite("explosion", bomb.transform, 0, 0, DECOR);
		cb.glow = sprite("glow", bomb.transform, 0, 0, DECOR);
		cb.top = obj("top", bomb.transform, 0, 12).transform;
		cb.bottom = obj("bottom", bomb.transform, 0, -12).transform;
		cb.left = obj("left", bomb.transform, -12, 0).transform;
		cb.right = obj("right", bomb.transform, 12, 0).transform;

		// It stays where the level puts it (cell corner); the bomb it throws goes 60 above.
		Cupcake cupcake = add<Cupcake>(prefab(sprite("cupcake", null, 0, 0, DECOR)));
		cupcake.offsetX = 0;
		cupcake.offsetY = 0;

		// Path followers kill by distance; only their ground probes matter.
		GameObject jaws = prefab(obj("jaws", null, 0, 0, DECOR));
		Jaws jw = add<Jaws>(jaws);
		jw.spriteGo = sprite("sprite", jaws.transform, 0, 0, DECOR);
		jw.groundCollisionMask = groundMask;
		jw.colliderTop = obj("colliderTop", jaws.transform, 0, 8).transform;
		jw.colliderBottom = obj("colliderBottom", jaws.transform, 0, -8).transform;
		jw.colliderRight = obj("colliderRight", jaws.transform, 8, 0).transform;
		jw.colliderLeft = obj("colliderLeft", jaws.transform, -8, 0).transform;

		foreach(string n in new[] { "slicer_enemy", "slicer_enemy_gold" })
		{
			GameObject g = prefab(sprite(n, null, 0, 0, DECOR));
			Slicer s = add<Slicer>(g);
			s.collisionMask = groundMask;
			s.colTop = obj("colTop", g.transform, 0, 22).transform;
			s.colBottom = obj("colBottom", g.transform, 0, -22).transform;
			s.colRight = obj("colRight", g.transform, 22, 0).transform;
			s.colLeft = obj("colLeft", g.transform, -22, 0).transform;
			if(n == "slicer_enemy_gold")
			{
				s.isGold = true;
				s.eyesContainer = obj("eyesContainer", g.transform, 0, 0, DECOR);
				s.eyes = sprite("eyes", s.eyesContainer.transform, 0, 0, DECOR);
			}
		}

		// A rail tile (ground) whose first child is the controller.
		GameObject ctrl = prefab(cell("slicer_ctrl"));
		GameObject inside = sprite("controller", ctrl.transform, 10, -10, DECOR);
		add<SlicerController>(inside).insideTile = inside;

		GameObject bottle = prefab(sprite("poison_bottle", null, 0, 0, DECOR));
		PoisonBottle pb = add<PoisonBottle>(bottle);
		pb.puddle = sprite("puddle", bottle.transform, 10, -10, DECOR);
		pb.collisionMask = groundAndDogMask;

		GameObject crusher = prefab(obj("crusher_cake", null, 0, 0, DECOR));
		CrusherCake cc = add<CrusherCake>(crusher);
		cc.insideSprite = sprite("inside", crusher.transform, 0, 0, DECOR);
		cc.widthT = 2;
		cc.heightT = 1;
		cc.type = CrusherCake.TYPE.SINGLE;
	}

	// Cream groups: four half-cell edible tiles, 10 units apart; CreamTile.init moves each into the level.
	private static void buildCream()
	{
		foreach(string n in new[] { "cream 4 tiles", "cream face", "cream_interior_a", "cream_interior_c", "cream_interior_d", "cream_interior_e", "cream_interior_f", "cream_interior_g" })
		{
			GameObject g = prefab(obj(n, null, 0, 0, DECOR));
			CreamTileGroup group = n == "cream face" ? add<CreamFaceGroup>(g) : add<CreamTileGroup>(g);
			group.creamTiles = new CreamTile[4];
			for(int i = 0; i < 4; i++)
			{
				GameObject t = sprite("cream tile " + i, g.transform, i % 2 * 10, -(i / 2) * 10);
				box(t, 10, 10, 5, -5);
				group.creamTiles[i] = tile<CreamTile>(t, false, false, 0);
			}
		}
	}

	// Doors, their buttons and keys, one of each colour (DoorButton.COLOUR order).
	private static void buildColouredPieces()
	{
		for(int i = 0; i < colours.Length; i++)
		{
			DoorButton.COLOUR c = (DoorButton.COLOUR)i;
			GameObject door = prefab(cell("door_" + colours[i], "door"));
			Door d = tile<Door>(door, true, false, 1);
			d.colour = c;
			d.properties.cornerAutoCorrect = true;

			add<DoorButton>(prefab(sprite("button_" + colours[i], null, 0, 0, DECOR))).colour = c;

			GameObject key = prefab(sprite("key_" + colours[i], null, 0, 0, DECOR));
			Key k = add<Key>(key);
			k.colour = c;
			k.keyCollect = sprite("keyCollect", key.transform, 0, 0, DECOR);
		}
	}

	private static void buildOthers()
	{
		// Corner pieces the dog bumps into and is bounced off.
		tile<JellyTile>(prefab(cell("jelly_corner")), true, false, 2);

		GameObject cloud = prefab(cell("cloud"));
		CloudPlatform cp = tile<CloudPlatform>(cloud, true, true, 1);
		cp.particles = new GameObject[4];
		for(int i = 0; i < 4; i++)
		{
			cp.particles[i] = sprite("particle " + i, cloud.transform, 10, -10, DECOR);
		}

		// A thin gate on the cell's vertical centre line (placed at X + 10); its arrow comes from localScale.x.
		GameObject flip = prefab(sprite("flip_tile", null, 0, 0));
		box(flip, 8, 20, 0, -10);
		tile<FlipTile>(flip, false, false, 2);

		GameObject candle = prefab(sprite("candle_top", null, 0, 0, DECOR));
		add<Candle>(sprite("flame", candle.transform, 10, 0, DECOR));

		GameObject wafer = prefab(cell("breakable_block", "wafer"));
		BreakableBlock block = tile<BreakableBlock>(wafer, true, true, 1);
		block.impactEffect = sprite("impactEffect", wafer.transform, 10, -10, DECOR);
		block.impactEffect.SetActive(false);
	}

	// The cake of the last level: three slices behind covers (solid until revealed), a heart and a stand per slice (two on
	// the top one), the groom and the bride on top, and anchors where leaves and petals fly from. The bottom slice stands
	// on the floor (local y 0 to 40, as BossCake.collisionWithDog's kill boxes): each collapse drops the cake 40, so the
	// slice on the floor is always rows 10-11, where revealSlice lays cream and wafers. Heart 1 sits beside the top slice,
	// where a bomb can reach it; hearts 2 and 3 end up under the wafers (within heartCoveredByWaffle's 15 units).
	private static void buildBossCake()
	{
		GameObject g = prefab(obj("boss_cake", null, 0, 0, DECOR));
		BossCake boss = add<BossCake>(g);
		Transform t = g.transform;
		boss.hearts = new GameObject[4];
		boss.stands = new GameObject[4];
		float[] heartX = { 100, 150, 80, 120 };
		float[] heartY = { 20, 60, 110, 110 };
		for(int i = 0; i < 4; i++)
		{
			boss.stands[i] = sprite("stand " + i, t, heartX[i], heartY[i] - 14, DECOR);
			boss.hearts[i] = sprite("heart " + i, t, heartX[i], heartY[i], DECOR);
		}
		boss.covers = new GameObject[3];
		Transform[] anchors = new Transform[3];
		for(int i = 0; i < 3; i++)
		{
			boss.covers[i] = sprite("cover " + i, t, 100, 20 + i * 40);
			box(boss.covers[i], 160 - i * 40, 40, 0, 0);
			anchors[i] = obj("slice anchor " + i, t, 100, 20 + i * 40).transform;
		}
		boss.lowSliceSmallPetals = boss.lowSliceBigPetals = boss.lowSliceSmallLeaves = boss.lowSliceBigLeaves = new[] { anchors[0], anchors[0] };
		boss.midSliceSmallPetals = boss.midSliceBigPetals = boss.midSliceSmallLeaves = boss.midSliceBigLeaves = new[] { anchors[1], anchors[1] };
		boss.topSliceSmallPetals = boss.topSliceBigPetals = boss.topSliceSmallLeaves = boss.topSliceBigLeaves = new[] { anchors[2], anchors[2] };
		boss.groom = character("groom", t, 80, CharacterOnCake.TYPE.GROOM, boss);
		boss.bride = character("bride", t, 120, CharacterOnCake.TYPE.BRIDE, boss);
	}

	private static CharacterOnCake character(string name, Transform cake, float x, CharacterOnCake.TYPE type, BossCake boss)
	{
		GameObject g = sprite(name, cake, x, 130, DECOR);
		CharacterOnCake c = add<CharacterOnCake>(g);
		c.type = type;
		c.cake = boss;
		c.fireSpot = obj("fireSpot", g.transform, 0, 10, DECOR).transform;
		return c;
	}

	// A dynamic body without gravity and a circle collider centred on the object.
	private static void body(GameObject g, float radius)
	{
		g.AddComponent<Rigidbody2D>().gravityScale = 0;
		g.AddComponent<CircleCollider2D>().radius = radius;
	}
}
