// Stand-in for the "Game" scene: GameController (its Awake builds the levels), the HUD and every popup under the camera,
// the sky background, the impact effect, and the ad, share and cross-promotion objects.
using UnityEngine;

public static partial class Scenes
{
	// The UI is a child of the camera, so it follows the dog; at normal zoom its local units are world units, the view
	// 2 * 160 tall. GameController.Awake puts the cog at the top-right corner and the extra buttons above the view (they
	// slide down to y 140). Popups open at the centre, and several can be open at once (the cog opens the pause menu over
	// any of them, the store opens over the checkpoint popup), so every popup button has a cell of its own in a 45-unit
	// grid (x -180..180, y 90..-135; the checkpoint popup sits 16 higher), none at the centre where swipes begin.
	private static void buildGame()
	{
		Camera cam = beginScene();
		Transform camT = cam.transform;

		add<AdsManager>(obj("AdsManager", null, 0, 0));
		add<AdListener>(obj("AdListener", null, 0, 0));
		add<SocialShareListener>(obj("SocialShareListener", null, 0, 0));
		add<CrossPromotion>(obj("CrossPromotion", null, 0, 0));

		GameObject gcGo = obj("GameController", null, 0, 0, false);
		GameController gc = gcGo.AddComponent<GameController>();
		Prefabs.Fill(gc);
		gc.soundManager = SoundManager.getInstance();
		gc.transition = transition(camT, false);
		gc.impact = sprite("impact", null, 0, 0);

		Background sky = add<Background>(obj("sky", null, 0, -170));
		sky.imgs = new GameObject[3];
		for(int i = 0; i < 3; i++)
		{
			sky.imgs[i] = sprite("sky " + i, sky.transform, (i - 1) * sky.size, 0);
		}
		gc.skyBackground = sky;

		UIController ui = add<UIController>(obj("ui", camT, 0, 0));
		gc.ui = ui;
		ui.uiDog = gc.transition.uiDog;
		ui.cogButton = button("cog", ui.transform, 224, 144, 30, 30);
		ui.gemCounter = sprite("gemCounter", ui.transform, -240, 160);
		ui.gemCount = text("gemCount", ui.gemCounter.transform, 30, -16);
		ui.challengeTimer = text("challengeTimer", ui.transform, 0, 120);
		ui.hotdog = sprite("hotdog", ui.transform, 0, 0, false);
		ui.timeOut = sprite("timeOut", ui.transform, 0, 0, false);
		ui.darkBackground = sprite("darkBackground", ui.transform, 0, 0, false);

		// Above the view and inactive until enter() slides it down.
		ExtraButtons extra = add<ExtraButtons>(obj("extraButtons", ui.transform, 0, 200, false));
		extra.achievementsButton = button("achievements", extra.transform, -90, 0, 40, 40);
		extra.shareButton = button("share", extra.transform, -30, 0, 40, 40);
		extra.removeAdsButton = button("removeads", extra.transform, 30, 0, 40, 40);
		extra.ralnozoButton = button("moregames", extra.transform, 90, 0, 40, 40);
		ui.extraButtons = extra;

		Tutorial tutorial = add<Tutorial>(sprite("tutorial", ui.transform, 0, -40));
		tutorial.line = obj("line", tutorial.transform, 0, 0);
		tutorial.lineMid = sprite("lineMid", tutorial.line.transform, 0, 0);
		tutorial.lineEnd = sprite("lineEnd", tutorial.line.transform, 0, -1);
		ui.tutorial = tutorial;
		ui.tutorialKeys = add<TutorialKeys>(sprite("tutorialKeys", ui.transform, 0, -100));

		ui.pauseMenu = pauseMenu(ui.transform);
		ui.levelSelect = levelSelect(ui.transform);
		ui.checkpoint = checkpoint(ui.transform);
		ui.challengePopup = challengePopup(ui.transform);
		ui.dogToysPopup = dogToysPopup(ui.transform);
		ui.store = store(ui.transform);
		ui.sharePopup = sharePopup(ui.transform);

		toActivate.Add(gcGo);
		endScene();
	}

	private static PauseMenu pauseMenu(Transform ui)
	{
		PauseMenu p = add<PauseMenu>(sprite("pauseMenu", ui, 0, 0));
		p.resumeButton = button("resume", p.transform, -180, 90, 36, 36);
		p.levelSelectButton = button("levelselect", p.transform, -135, 90, 36, 36);
		p.dogToysButton = button("dogtoys", p.transform, -90, 90, 36, 36);
		p.musicButton = button("music", p.transform, -180, 45, 36, 36);
		p.soundButton = button("sound", p.transform, -135, 45, 36, 36);
		p.homeButton = button("home", p.transform, -90, 45, 36, 36);
		return p;
	}

	private static LevelSelect levelSelect(Transform ui)
	{
		LevelSelect l = add<LevelSelect>(sprite("levelSelect", ui, 0, 0));
		l.leftButton = button("left", l.transform, 0, 45, 36, 36);
		l.rightButton = button("right", l.transform, 90, 45, 36, 36);
		l.goButton = button("go", l.transform, 45, 0, 36, 36);
		l.closeButton = button("selectclose", l.transform, 180, 90, 36, 36);
		l.levelNumber = text("levelNumber", l.transform, 0, 50);
		l.gem = sprite("gem", l.transform, -50, 10);
		l.gemNumber = text("gemNumber", l.transform, 0, 10);
		l.symbol = sprite("symbol", l.transform, 60, 50);
		return l;
	}

	private static Checkpoint checkpoint(Transform ui)
	{
		Checkpoint c = add<Checkpoint>(sprite("checkpoint", ui, 0, 16));
		c.payButton = button("pay", c.transform, -45, -61, 36, 36);
		c.gemCost = text("gemCost", c.transform, -55, -61);
		c.watchAdGreyButton = sprite("watchad grey", c.transform, -135, -61);
		c.watchAdButton = button("watchad", c.transform, -135, -61, 36, 36);
		c.watchAdButton.gameObject.AddComponent<WatchAdButton>().watchGreyedOut = c.watchAdGreyButton;
		c.closeButton = button("checkpointclose", c.transform, 135, 74, 36, 36);
		return c;
	}

	private static ChallengePopup challengePopup(Transform ui)
	{
		ChallengePopup c = add<ChallengePopup>(sprite("challengePopup", ui, 0, 0));
		c.watchGreyedOut = sprite("watch grey", c.transform, -90, -90);
		c.watchButton = button("watch", c.transform, -90, -90, 36, 36);
		c.watchButton.gameObject.AddComponent<WatchAdButton>().watchGreyedOut = c.watchGreyedOut;
		c.closeButton = button("challengeclose", c.transform, 90, 90, 36, 36);
		return c;
	}

	private static DogToysPopup dogToysPopup(Transform ui)
	{
		DogToysPopup d = add<DogToysPopup>(sprite("dogToysPopup", ui, 0, 0));
		d.toys = new GameObject[15];
		for(int i = 0; i < 15; i++)
		{
			d.toys[i] = sprite("toy " + i, d.transform, (i % 5 - 2) * 40, 40 - i / 5 * 40);
		}
		d.closeButton = button("toysclose", d.transform, 45, 90, 36, 36);
		return d;
	}

	private static Store store(Transform ui)
	{
		Store s = add<Store>(sprite("store", ui, 0, 0));
		s.buyButton = button("buy", s.transform, 0, -135, 36, 36);
		s.closeButton = button("storeclose", s.transform, 180, 45, 36, 36);
		return s;
	}

	private static SharePopup sharePopup(Transform ui)
	{
		SharePopup s = add<SharePopup>(sprite("sharePopup", ui, 0, 0));
		s.shareButton = button("sharegems", s.transform, 90, -90, 36, 36);
		s.closeButton = button("shareclose", s.transform, 135, 45, 36, 36);
		return s;
	}
}
