// Test helper: the level scene ("Game") as the level code finds it - objects named as it looks them
// up and the inspector fields it reads - on top of Scene.Main(). Everything is built inactive and
// then woken in scene order; prefabs sit under an inactive holder.
using System;
using System.Collections.Generic;
using System.Reflection;
using BubblesEngine;
using UnityEngine;

public class LevelScene
{
	/// <summary>
	/// Objects the tests reach directly: the main object, the inactive prefab holder, the shooter,
	/// the bubbles layout, the components root, the player and the two helper buttons.
	/// </summary>
	public GameObject main, prefabs, shooter, layout, components, player, undoButton, lookUpButton;
	public LevelControl level;
	public LevelGridLoader loader;
	public GamePlayUserData data;
	public PlayerControler controler;
	public CollisionsManager grid;
	public StarsControler stars;
	public UserModel user;
	public GameModel game;
	public ConfigModel config;
	/// <summary>
	/// Bubble prefabs indexed by type: Build fills indices 1 to 5, and index 0 stays null.
	/// </summary>
	readonly Bubble[] colours = new Bubble[6];
	/// <summary>
	/// Every top-level object made by Root, in creation order; Load activates them in this order
	/// once the caller's setup is done.
	/// </summary>
	readonly List<GameObject> roots = new List<GameObject>();

	// The view spans local y 0 (ceiling) to -8 (floor) of the layout's parent, at the world origin.
	public const float Floor = -8f;

	/// <summary>
	/// Seeds Random with 1 so each load deals the same colours. It then builds the models and the
	/// inactive scene, and lets the optional callback change them before any component wakes. shots
	/// becomes the level's bubblesNum, and stars defaults to 100, 200, 300.
	/// </summary>
	public static LevelScene Load(string layout, int shots = 30, int[] stars = null, Action<LevelScene> scene = null)
	{
		UnityEngine.Random.seed = 1;
		LevelScene s = new LevelScene();
		s.main = Scene.Main();
		WWW.BaseAddress = "http://127.0.0.1:1";  // no level job talks to a server
		s.Models(layout, shots, stars ?? new[] { 100, 200, 300 });
		s.Build();
		if (scene != null) scene(s);
		foreach (GameObject root in s.roots) root.SetActive(true);
		return s;
	}

	void Models(string layout, int shots, int[] starValues)
	{
		// Only level key 0 exists, numbered 1, matching user.CurrentLevel = 1 below.
		Scene.Models(main, out user, out game, out config);
		config.Levels = new Dictionary<int, BaseData> { { 0, new LevelData { number = 1, bubblesNum = shots, stars = new List<int>(starValues), layout = layout } } };
		// The private config fields are set through Set: pop bonuses 5 and 10, manual collect 10
		// and 50, and 5 extra shots for 10 at the end.
		config.gameConfig = Set(new GameConfigData(), "_goodDrop", 5, "_greatDrop", 10, "_goodPop", 5, "_greatPop", 10, "_manualCollect", 10, "_manualCollectSmallCage", 50, "_extraBubblePriceEnd", 10, "_extraBubbleNumberEnd", 5);
		config.appConfig = Set(new AppConfigData(), "_tutorials", new Dictionary<int, int>());
		user.CurrentLevel = 1;
		game.Language = new Dictionary<string, string>();
		// getItem(int) reads list positions 22..26, the named ones are looked up by name.
		List<BaseData> items = new List<BaseData>();
		string[] names = { "choice", "groundhog", "pack", "precision", "acorn", "bubbles", "snail" };
		// 29 items: the first seven carry the names tests look up, and the rest are named item7 to
		// item28.
		for (int i = 0; i < 29; i++) {
			items.Add(new ItemData { id = i, name = i < names.Length ? names[i] : "item" + i });
		}
		game.Items = items;
	}

	void Build()
	{
		prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		// Index 0 is empty so a bubble type indexes its colour name directly.
		string[] colourNames = { "", "yellow", "red", "magenta", "green", "blue" };
		for (int t = 1; t <= 5; t++) {
			colours[t] = Prefab<Bubble>("bubble" + t, t);
			colours[t].colorName = colourNames[t];
			colours[t].canMatchByTypeWithOtherBubbles = true;
		}
		// Types 33 and 20 are the layout tokens the tests use for the small cage and the snail.
		CageSmall cage = Prefab<CageSmall>("cage", 33);
		cage.bubbleAnimation = Child(cage.gameObject, "open", typeof(Animation));
		BubbleSnail snail = Prefab<BubbleSnail>("snail", 20);
		snail.decoration = Child(snail.gameObject, "shell");

		Root("-Sounds", typeof(GamePlaySoundController), typeof(AudioSource));
		GamePlaySoundController sounds = roots[0].GetComponent<GamePlaySoundController>();
		// Every public AudioSource field of the sound controller gets the one AudioSource on
		// -Sounds. That object is roots[0] because Root made it first.
		foreach (FieldInfo f in typeof(GamePlaySoundController).GetFields()) {
			if (f.FieldType == typeof(AudioSource)) f.SetValue(sounds, roots[0].GetComponent<AudioSource>());
		}
		Root("-FallingContainer").transform.position = new Vector3(0, Floor, 0);
		Root("-Tutorial");
		Root("beezAnimation");
		Root("UndoManager", typeof(UndoManager));
		// A 100 by 100 collider covers the whole view, so a tap anywhere in it hits the play area.
		GameObject area = Root("GamePlayArea", typeof(BoxCollider));
		area.transform.position = new Vector3(5, -5, 5);
		area.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		GameObject switchPlane = Root("SwitchBubblePlane", typeof(BoxCollider));
		// The switch plane is on layer 13; the player's mask of -1 set below includes every layer.
		switchPlane.layer = 13;
		switchPlane.transform.position = new Vector3(7, -8.5f, 0);
		shooter = Root("TargetShooter");
		shooter.transform.position = new Vector3(5.25f, -7, 0);
		Camera camera = Camera.main;
		camera.orthographic = true;
		// The camera is centred at y -4, midway between the ceiling at 0 and the floor at -8.
		camera.transform.position = new Vector3(5.25f, -4, -10);

		// Buttons stand aside from the play area: x 20 and beyond.
		GameObject[] boosters = new GameObject[5];
		string[] boosterNames = { "BuyColorBubble", "BuyEnergyBubble", "BuyLavaBubble", "BuyMeteorBubble", "buyAcidBtn" };
		for (int i = 0; i < 5; i++) {
			boosters[i] = Root(boosterNames[i], typeof(Button), typeof(HUDTooltip));
			// Five boosters at x 20, 22, 24, 26 and 28, two units apart so each tap reaches one
			// button.
			boosters[i].transform.position = new Vector3(20 + 2 * i, 0, 0);
		}

		// The layout is not a root: it becomes active with its parent, -Level.
		layout = new GameObject("BulletsLayout");
		GameObject levelRoot = Root("-Level");
		layout.transform.parent = levelRoot.transform;
		grid = Child(layout, "grid", typeof(CollisionsManager)).GetComponent<CollisionsManager>();
		grid.scoreTargetPosition = Child(levelRoot, "scoreTarget").transform;

		GameObject gebril = Root("gebril", typeof(FrenzyModeController));
		FrenzyModeController frenzy = gebril.GetComponent<FrenzyModeController>();
		frenzy.idleAnimation = Child(gebril, "idle", typeof(Animation));
		frenzy.throwAnimation = Child(gebril, "throw", typeof(Animation));
		frenzy.chipmunkGlass = Child(gebril, "glass");

		GameObject plant = Root("Plant", typeof(GamePlayAcidController));
		GamePlayAcidController acid = plant.GetComponent<GamePlayAcidController>();
		acid.buyAcid = boosters[4];
		SimplePurchasableManager acidPurchase = boosters[4].AddComponent<SimplePurchasableManager>();
		acidPurchase.objectName = "acorn";
		acidPurchase.ignorQuantity = true;
		acid.idleObject = Child(plant, "idle", typeof(Animation));
		acid.throwObject = Child(plant, "throw", typeof(Animation));
		acid.closeObject = Child(plant, "close");
		acid.GetAcidBubble = Child(plant, "BuyAcidBubble", typeof(BoxCollider));
		acid.tornadoObject = Child(plant, "tornado", typeof(TornadoSimpleManager), typeof(Animation));
		acid.tornadoObject.GetComponent<TornadoSimpleManager>().mainContainer = plant;
		acid.progress = Child(plant, "progress", typeof(Animation)).GetComponent<Animation>();
		acid.endAnimationGameObject = Child(plant, "end", typeof(Animation));

		GameObject popupRoot = Root("popup", typeof(GamePlayPopUp));
		GamePlayPopUp popup = popupRoot.GetComponent<GamePlayPopUp>();
		popup.popup = new GameObject[4];
		for (int i = 0; i < 4; i++) popup.popup[i] = Child(popupRoot, "text" + i, typeof(TextMesh));

		GameObject helpersRoot = Root("helpers", typeof(HellpersController));
		HellpersController helpers = helpersRoot.GetComponent<HellpersController>();
		popup._helpers = helpers;
		undoButton = Child(helpersRoot, "undo", typeof(Button));
		undoButton.transform.position = new Vector3(20, -4, 0);
		lookUpButton = Child(helpersRoot, "lookUp", typeof(Button));
		lookUpButton.transform.position = new Vector3(22, -4, 0);
		helpers.undoButton = undoButton.GetComponent<Button>();
		helpers.lookUpButton = lookUpButton.GetComponent<Button>();

		player = Root("-Player_Prefab", typeof(Animation), typeof(Aim), typeof(GameplazBubbleSwitcher), typeof(PlayerAnimationontroller), typeof(PlayerControler));
		Aim aim = player.GetComponent<Aim>();
		aim.defaultMaterial = new Material((Shader)null);
		aim.defaultMaterial.mainTexture = new Texture2D(2, 2);
		aim.sling = Child(shooter, "sling").transform;
		aim.collisionManager = grid;
		aim.lineWidth = 0.25f;
		aim.materials = new NameMaterialPair[5];
		// One material per colour, in type order 1 to 5, each copied from the default material.
		// The switch test matches the aim line's material to the front bubble by colour name.
		for (int t = 1; t <= 5; t++) aim.materials[t - 1] = new NameMaterialPair { name = colourNames[t], material = new Material(aim.defaultMaterial) };
		controler = player.GetComponent<PlayerControler>();
		controler._switchBubbleAnimation = player.GetComponent<Animation>();
		controler.SwithPlane = switchPlane.GetComponent<Collider>();
		controler._mask = -1;
		// Only the five plain colours are dealt; there are no special balls.
		controler.standardBalls = new[] { colours[1].gameObject, colours[2].gameObject, colours[3].gameObject, colours[4].gameObject, colours[5].gameObject };
		controler.specialBalls = new GameObject[0];
		controler.actualBallSlot = Child(player, "actualSlot").transform;
		controler.nextBallSlot = Child(player, "nextSlot").transform;
		controler.firstBallSlot = Child(player, "firstSlot").transform;
		// The front slot is under the shooter at x 5.25, y -7.5; the next and third slots sit to
		// its right at y -7.8.
		controler.actualBallSlot.position = new Vector3(5.25f, -7.5f, 0);
		controler.nextBallSlot.position = new Vector3(6.25f, -7.8f, 0);
		controler.firstBallSlot.position = new Vector3(7.25f, -7.8f, 0);
		controler.paintButton = boosters[0];
		controler.shockButton = boosters[1];
		controler.lavaButton = boosters[2];
		controler.meteorButton = boosters[3];
		controler.acidController = acid;
		controler._hellpers = helpers;

		components = Root("-MainComponents", typeof(LevelGridLoader), typeof(GamePlayUserData), typeof(GamePlayGUIControl), typeof(SaveUserRemote));
		level = components.GetComponent<LevelControl>();
		loader = components.GetComponent<LevelGridLoader>();
		data = components.GetComponent<GamePlayUserData>();
		// The level's walls match the view: floor at -8, ceiling at 0.
		level.downWallMaxPosition = Floor;
		level.topWallMinPosition = 0;
		level._bulletsLayout = layout;
		level.gebrilCharacter = gebril;
		level.acid = acid;
		level.popup = popup;
		level._helpControll = helpers;
		loader.collisionManager = grid;
		// Prefabs the loader can place: colours 1 to 5, then the cage and the snail.
		loader.bubbles = new Bubble[] { colours[1], colours[2], colours[3], colours[4], colours[5], cage, snail };
		loader.lockBubbles = new BubbleLock[0];
		loader.spawnBubbles = new BubbleSpawn[0];
		loader.firstLineBubbleIndicatorPrefab = Child(prefabs, "indicator");
		// The "need more bubbles" panel: its controller hides its parent when it wakes, after
		// GamePlayUserData has found it.
		data.buyExtraBubbles = Child(components, "NeedMoreBubbles");
		GameObject panel = Child(data.buyExtraBubbles, "panel");
		panel.AddComponent<BubbleLand.NeedMoreBubblesTransparentController>().buttonCollider = panel.AddComponent<BoxCollider>();
		GameObject labels = Child(components, "labels");
		data.levelInfo = labels.AddComponent<TextMesh>();
		data.boostersLabel = labels.AddComponent<TextMesh>();
		data.helpersLabel = labels.AddComponent<TextMesh>();
		data.buyChestuntLabel = labels.AddComponent<TextMesh>();
		data.endGameCollider = Child(components, "endGameCollider");
		data.backendDelayPopup = Child(components, "backendDelayPopup");
		data._playerControler = controler;
		GamePlayGUIControl gui = components.GetComponent<GamePlayGUIControl>();
		gui._scoreText = labels.AddComponent<TextMesh>();
		gui._playerBubbles = labels.AddComponent<TextMesh>();
		controler.playerData = data;
		controler._levelGrid = loader;
		controler._lvlControl = level;
		controler._levelControl = level;
		helpers.levelControl = level;

		GameObject starsRoot = Root("stars", typeof(StarsControler));
		stars = starsRoot.GetComponent<StarsControler>();
		stars.stars = new TPHelper[3];
		// Three star icons, one per score threshold, and a progress object whose x scale the tests
		// read.
		for (int i = 0; i < 3; i++) stars.stars[i] = Child(starsRoot, "star" + i, typeof(TPHelper)).GetComponent<TPHelper>();
		stars.starEffect = Child(prefabs, "starEffect");
		stars.progress = Child(starsRoot, "progress");
	}

	// A popup prefab for the main object's PopupManager: an inactive template at x 40 whose
	// children at the given paths carry a TextMesh.
	public GameObject Popup(string name, params string[] texts)
	{
		GameObject prefab = new GameObject(name);
		prefab.SetActive(false);
		prefab.transform.position = new Vector3(40, 0, 0);
		foreach (string path in texts) Path(prefab, path).AddComponent<TextMesh>();
		main.GetComponent<PopupManager>().popups.Add(new NamePrefabPair { name = name, prefab = prefab });
		return prefab;
	}

	// The child at a path of names, made where missing.
	public static GameObject Path(GameObject root, string path)
	{
		Transform t = root.transform;
		foreach (string name in path.Split('/')) t = (t.Find(name) ?? Child(t.gameObject, name).transform);
		return t.gameObject;
	}

	/// <summary>
	/// Each button gets its own local x, so a tap lands on only one of them within the popup.
	/// </summary>
	public static GameObject Button(GameObject root, string path, float x)
	{
		GameObject button = Path(root, path);
		button.AddComponent<Button>();
		button.transform.localPosition = new Vector3(x, 0, 0);
		return button;
	}

	/// <summary>
	/// Makes an inactive bubble template under prefabs at half scale. It has its type, a collect
	/// reward of 10, a score label and a graph child.
	/// </summary>
	public T Prefab<T>(string name, int type) where T : Bubble
	{
		GameObject go = Child(prefabs, name);
		go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		T bubble = go.AddComponent<T>();
		bubble.type = type;
		bubble.manualCollectReward = 10;
		bubble.scoreText = Child(go, "score", typeof(TextMesh)).GetComponent<TextMesh>();
		bubble.mainBubbleGraph = Child(go, "graph");
		return bubble;
	}

	/// <summary>
	/// The object is made inactive and registered for Load to wake later; Child objects are not
	/// registered and wake with their parent.
	/// </summary>
	GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components) go.AddComponent(t);
		roots.Add(go);
		return go;
	}

	/// <summary>
	/// The child sits at its parent's position and takes its active state from the parent.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// Sets private fields, as the data parsers do.
	public static T Set<T>(T target, params object[] fieldsAndValues)
	{
		// Pairs are read as field name, then value, and only private instance fields of T are
		// found. An odd count reads past the end of the array. An unknown name makes GetField
		// return null, so SetValue throws.
		for (int i = 0; i < fieldsAndValues.Length; i += 2) {
			typeof(T).GetField((string)fieldsAndValues[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, fieldsAndValues[i + 1]);
		}
		return target;
	}

	// ---- playing

	public static void Frames(int count)
	{
		// Each step is 0.02 s of engine time.
		for (int i = 0; i < count; i++) EngineHost.Step(0.02f);
	}

	public static void Seconds(float seconds)
	{
		// Rounds up, so the engine advances at least the time asked for; 1 s is about 50 steps.
		Frames(Mathf.CeilToInt(seconds / 0.02f));
	}

	// A finger put down and lifted at once over a world point.
	public static void Tap(Vector3 world)
	{
		// The world point goes through the main camera to screen space. The touch begins on one
		// frame and ends on the next, so a tap takes two frames.
		Vector2 screen = Camera.main.WorldToScreenPoint(world);
		Input.SetTouches(new Touch(screen, TouchPhase.Began));
		Frames(1);
		Input.SetTouches(new Touch(screen, TouchPhase.Ended));
		Frames(1);
	}

	public static void Drag(Vector3 from, Vector3 to)
	{
		Vector2 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
		Input.SetTouches(new Touch(a, TouchPhase.Began));
		Frames(1);
		// The move carries the screen delta b - a; the whole drag takes three frames.
		Input.SetTouches(new Touch(b, TouchPhase.Moved, b - a, 0));
		Frames(1);
		Input.SetTouches(new Touch(b, TouchPhase.Ended));
		Frames(1);
	}

	// A sideways drag: the shooter turns 0.55 * 75.5 degrees per half view height (5 units).
	public static void Turn(float degrees)
	{
		// For 20 degrees: 20 * 5 / (0.55 * 75.5) = 100 / 41.525 ≈ 2.41 units, a drag from x 3 to
		// about 5.41 at y -3.
		Drag(new Vector3(3, -3, 0), new Vector3(3 + degrees * 5 / (0.55f * 75.5f), -3, 0));
	}

	/// <summary>
	/// Type of the front bubble waiting to be shot.
	/// </summary>
	public int ActualType { get { return controler.actualBall.GetComponent<Bubble>().type; } }

	// Puts the shooter under x (collision-manager space), taps the play area and lets the shot fly
	// and the level settle.
	public void ShootUpAt(float x)
	{
		// Only x moves; y stays at the shooter's -7. The tap point is always 3, -3 inside the play
		// area, and the 1.5 s wait lets the shot land.
		shooter.transform.position = new Vector3(x, -7, 0);
		Tap(new Vector3(3, -3, 0));
		Seconds(1.5f);
	}

	// Shoots up between the two bubbles of the first pair in line 0 of the front bubble's colour.
	public void ShootAtPair()
	{
		int t = ActualType;
		for (int c = 0; c < 20; c++) {
			if (At(0, c) != null && At(0, c + 1) != null && At(0, c).type == t && At(0, c + 1).type == t) {
				ShootUpAt(0.5f + 0.5f * c);
				return;
			}
		}
		throw new InvalidOperationException("no pair of colour " + t);
	}

	public Bubble At(int line, int column)
	{
		return level.GetBubble(line, column);
	}

	// The bubbles on the grid (those that match, if given).
	public int Count(Func<Bubble, bool> match = null)
	{
		int count = 0;
		for (int line = 0; line < 30; line++)
			for (int column = 0; column < 21; column++)
				if (At(line, column) != null && (match == null || match(At(line, column)))) count++;
		return count;
	}
}
