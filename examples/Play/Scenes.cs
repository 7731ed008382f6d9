// The engine's part: the scenes "Menu" and "Level" and the prefabs that src/ loads from Resources,
// set out in code with the components and references an editor scene would hold. Sprites and sounds
// are blank assets.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes {

	public static void Register() {
		Engine.RegisterScene("Menu", SetOutMenu);
		Engine.RegisterScene("Level", SetOutLevel);

		GameObject promo = Make("PromoScreen");
		Promo p = promo.AddComponent<Promo>();
		MakeText("PromoText", promo.transform, "Get the full version: every level and every train.");
		p.buyButton = MakeButton("Buy", promo.transform, null);
		p.dismissButton = MakeButton("NotNow", promo.transform, null);
		Engine.RegisterPrefab(promo);

		Tutorial tutorial = MakeTutorial("TutorialScreen");
		tutorial.dismissButton = MakeButton("OK", tutorial.transform, null);
		Engine.RegisterPrefab(tutorial.gameObject);

		Tutorial levelEnd = MakeTutorial("LevelEndScreen");
		levelEnd.optionButtons = new Button[] { MakeButton("Continue", levelEnd.transform, null), MakeButton("NextLevel", levelEnd.transform, null) };
		Engine.RegisterPrefab(levelEnd.gameObject);

		GameObject arrow = Make("Arrow");
		arrow.AddComponent<Arrow>();
		arrow.AddComponent<SpriteRenderer>();
		Engine.RegisterPrefab(arrow);

		GameObject zone = Make("LevelEnd");
		zone.AddComponent<LevelEnd>();
		zone.AddComponent<Collider2D>();
		Engine.RegisterPrefab(zone);
	}

	static void SetOutMenu() {
		AudioClip click = new AudioClip { name = "Click" };
		// The screens come first, so that their previews start before MainMenu hides them.
		Canvas[] screens = new Canvas[4];
		string[] names = { "TitleScreen", "LevelScreen", "TrainScreen", "LoadingScreen" };
		for(int i = 0; i < screens.Length; i++) {
			screens[i] = Make(names[i]).AddComponent<Canvas>();
		}
		MainMenu menu = Make("MainMenu").AddComponent<MainMenu>();
		menu.gameObject.AddComponent<AudioSource>();
		menu.screens = screens;

		Transform title = screens[0].transform;
		Text label = MakeText("Title", title, "");
		label.gameObject.AddComponent<LocalizedText>().textID = "MENU_TITLE";
		menu.versionIndicator = Make("FullVersion", title).AddComponent<Image>();
		MakeButton("Start", title, menu.onStartButton, click);
		MakeButton("Homepage", title, menu.onVisitHomepage, click);

		for(int i = 0; i < 4; i++) {
			int idx = i;
			Preview(MakeButton("Level" + i, screens[1].transform, () => menu.onLevelSelect(idx), click), i);
			Preview(MakeButton("Train" + i, screens[2].transform, () => menu.onPlayerSelect(idx), click), i);
		}
		MakeButton("LevelsBack", screens[1].transform, () => menu.onMenuBack(0), click);
		MakeButton("TrainsBack", screens[2].transform, () => menu.onMenuBack(1), click);
		MakeText("LoadingText", screens[3].transform, "Loading...");
	}

	// Levels and trains 1-3 are the full version's.
	static void Preview(Button button, int idx) {
		button.gameObject.AddComponent<Image>();
		if(idx > 0) {
			button.gameObject.AddComponent<DLC>();
		}
	}

	static void SetOutLevel() {
		Level level = Make("Level").AddComponent<Level>();

		GameObject train = Make("Train");
		Player player = train.AddComponent<Player>();
		TrainControls controls = train.AddComponent<TrainControls>();
		train.AddComponent<SpriteRenderer>();
		train.AddComponent<AudioSource>();
		train.AddComponent<Collider2D>();
		controls.musicAudio = Make("Music", train.transform).AddComponent<AudioSource>();
		controls.chimneySmoke = Make("ChimneySmoke", train.transform);
		GameObject sensor = Make("TumbleSensor", train.transform);
		sensor.AddComponent<TumbleSensor>().owner = train;
		sensor.AddComponent<Collider2D>();

		GameObject camera = Make("Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<TrainCamera>().target = train;
		camera.AddComponent<Skybox>().material = new Material();
		player.playerCamera = camera;

		GameObject world = Make("World");
		world.AddComponent<World>().player = train;
		world.AddComponent<MeshRenderer>();

		GameObject background = Make("Background");
		background.AddComponent<SpriteRenderer>().sharedMaterial = new Material();

		Canvas canvas = Make("LevelCanvas").AddComponent<Canvas>();
		Transform hud = canvas.transform;
		player.pointsHUD = MakeText("Passengers", hud, "");
		player.kilometersHUD = MakeText("Kilometers", hud, "");
		Image crank = Make("Crank", hud, 1100f, 150f).AddComponent<Image>();
		MakeButton("Throttle", hud, () => controls.onThrottle(1));
		MakeButton("Brake", hud, () => controls.onEmergencyBreak(1));
		MakeButton("Whistle", hud, player.OnWhistle);
		MakeButton("Pause", hud, level.onPauseGame);
		GameObject pauseMenu = Make("PauseMenu", hud);
		MakeButton("Resume", pauseMenu.transform, level.onResumeGame);
		MakeButton("Restart", pauseMenu.transform, level.OnRestartLevel);
		MakeButton("Leave", pauseMenu.transform, level.onLeaveGame);
		pauseMenu.SetActive(false);

		level.player = train;
		level.mainCamera = camera;
		level.world = world;
		level.background = background;
		level.mainCanvas = canvas;
		level.pauseMenu = pauseMenu;
		level.playerSprites = new Sprite[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };

		// Along the line: two passengers, an animal, a stop sign before a bridge.
		Texture warning = new Texture2D { name = "WarningSign" };
		MakeEntity<GameEntity>("Passenger", 30f, train).hasIndicator = true;
		MakeEntity<GameEntity>("WaitingPassenger", 250f, train).tutorialId = "TUTORIAL_PASSENGER";
		Animal animal = MakeEntity<Animal>("Reindeer", 800f, train);
		animal.isPickable = false;
		animal.tutorialId = "TUTORIAL_ANIMAL";
		animal.warningSignImage = warning;
		animal.soundPickup = new AudioClip { name = "Scare" };
		animal.gameObject.AddComponent<AudioSource>();
		MakeEntity<StopSign>("StopSign", 1100f, train).isPickable = false;

		GameObject bridge = Make("Bridge", null, 1150f);
		bridge.AddComponent<SpriteRenderer>();
		bridge.AddComponent<AudioSource>();
		GameEntity bridgeEntity = bridge.AddComponent<GameEntity>();
		bridgeEntity.tutorialId = "TUTORIAL_BRIDGE";
		bridgeEntity.warningSignImage = warning;
		bridgeEntity.isPrefab = true;
		Bridge b = bridge.AddComponent<Bridge>();
		b.owner = train;
		b.control = crank;
		b.soundCrank = new AudioClip { name = "Crank" };
	}

	static T MakeEntity<T>(string name, float x, GameObject owner) where T : GameEntity {
		GameObject go = Make(name, null, x);
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Collider2D>();
		T entity = go.AddComponent<T>();
		entity.owner = owner;
		entity.isPickable = true;
		entity.soundPickup = new AudioClip { name = "Pickup" };
		return entity;
	}

	static Tutorial MakeTutorial(string name) {
		Tutorial tutorial = Make(name).AddComponent<Tutorial>();
		tutorial.tutorialText = MakeText("TutorialText", tutorial.transform, "");
		return tutorial;
	}

	static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static Text MakeText(string name, Transform parent, string text) {
		Text t = Make(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Button MakeButton(string name, Transform parent, UnityAction onClick, AudioClip click = null) {
		Button button = Make(name, parent).AddComponent<Button>();
		if(onClick != null) {
			button.onClick.AddListener(onClick);
		}
		if(click != null) {
			button.gameObject.AddComponent<FancyButton>().soundClick = click;
		}
		return button;
	}
}
