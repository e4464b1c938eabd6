// Test helper: the map scene, the HUD and the popups as the UI code finds them (ui.txt Appendix A),
// on top of Scene.Main(), with the models filled by InitGameRemote from an in-process game server.
// Every built object gets its own spot under the orthographic camera, so a tap hits one collider.
using System;
using System.Collections.Generic;
using GarraVel;
using BubblesServer;
using UnityEngine;
using Xunit;

public class UIScene : IDisposable
{
	public GameObject main, prefabs;
	public UserModel user;
	public GameModel game;
	public ConfigModel config;
	public GameServer server;
	public User account;
	static int spot;

	// setup changes the server's data and user (account) before the game reads them.
	public static UIScene Start(Action<UIScene> setup = null)
	{
		UIScene s = Serve(setup);
		s.Boot(null);
		return s;
	}

	// The server with this device's account, for a game whose main object comes later (Use).
	public static UIScene Serve(Action<UIScene> setup = null)
	{
		UIScene s = new UIScene();
		FacebookStandIn.Reset();
		spot = 0;
		s.server = Scene.Server(out s.account);
		if (setup != null) setup(s);
		return s;
	}

	// The game started again on the same device: a fresh engine, the saved data kept.
	public void Relaunch() { Boot(EngineHost.PersistentDataPath); }

	void Boot(string dataPath)
	{
		LanguageSettings.CURRENT_LANGUAGE = "en";
		Use(Main(dataPath));
	}

	// The boot scene (Scene.Main), its camera orthographic over the spots.
	public static GameObject Main(string dataPath)
	{
		GameObject boot = Scene.Main(dataPath);
		Camera camera = Camera.main;
		camera.orthographic = true;
		camera.orthographicSize = 20;
		camera.transform.position = new Vector3(0, 0, -10);
		return boot;
	}

	// This main object talks to the server; its models are filled by InitGameRemote.
	public void Use(GameObject main)
	{
		this.main = main;
		Scene.Connect(main, server);
		prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(prefabs);
		Scene.Models(main, out user, out game, out config);
		Run(main.AddComponent<InitGameRemote>());
	}

	public void Dispose() { server.Dispose(); }

	// Runs one task through the TaskManager and waits for it to complete.
	public void Run(ITask task)
	{
		Assert.True(Run(main, task), task + " failed");
	}

	// Runs a task through the main object's TaskManager as the task queues do; true when it completed, false when it failed.
	public static bool Run(GameObject main, ITask task)
	{
		bool? completed = null;
		task.complete += t => completed = true;
		task.fail += t => completed = false;
		main.GetComponent<TaskManager>().AddTask(task, 0, -1);
		main.GetComponent<TaskManager>().StartTasks();
		Until(() => completed != null);
		return completed.Value;
	}

	// Steps frames, giving the server time to answer, until the condition holds.
	public static void Until(Func<bool> done)
	{
		bool reached = Scene.Until(done);
		if (EngineHost.LastException != null) throw EngineHost.LastException;
		Assert.True(reached);
	}

	public static void Seconds(float seconds) { Scene.Frames(Mathf.CeilToInt(seconds * 30f)); }

	// Scene.Build, each new object on its own spot of the view.
	public static GameObject Build(string root, params string[] paths)
	{
		GameObject go = Scene.Build(root, paths);
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
			t.position = new Vector3(-11f + spot % 20 * 1.1f, 19f - spot / 20 * 1.1f, 0f);
			spot++;
		}
		return go;
	}

	public static T Add<T>(GameObject root, string path) where T : Component
	{
		Transform t = path == "" ? root.transform : root.transform.Find(path);
		T c = t.GetComponent<T>();
		return c != null ? c : t.gameObject.AddComponent<T>();
	}

	public static TextMesh Text(GameObject root, string path) { return Add<TextMesh>(root, path); }

	public static string TextOf(GameObject root, string path) { return root.transform.Find(path).GetComponent<TextMesh>().text; }

	// A prefab: built inactive under the kept holder.
	public GameObject Prefab(string name, params string[] paths)
	{
		GameObject go = Build(name, paths);
		go.transform.parent = prefabs.transform;
		return go;
	}

	// A popup prefab registered by name with the PopupManager; children named "...Btn" get a
	// Button, "...Text", "...Shadow" and "description..." a TextMesh.
	public GameObject Popup(string name, params string[] paths)
	{
		GameObject go = Build(name, paths);
		go.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(go);
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
			if (t.name.EndsWith("Btn")) t.gameObject.AddComponent<Button>();
			if (t.name.EndsWith("Text") || t.name.EndsWith("Shadow") || t.name.StartsWith("description")) t.gameObject.AddComponent<TextMesh>();
		}
		main.GetComponent<PopupManager>().popups.Add(new NamePrefabPair { name = name, prefab = go });
		return go;
	}

	public GameObject Shown(string name)
	{
		Transform t = main.transform.Find(name + "(Clone)");
		return t != null && t.gameObject.activeSelf ? t.gameObject : null;
	}

	// A finger put down and lifted over the object (ButtonManager and the mouse messages see it),
	// then one more frame for what it opened to start.
	public static void Tap(GameObject target, float hold = 0f)
	{
		Vector2 screen = Camera.main.WorldToScreenPoint(target.transform.position);
		Input.SetTouches(new Touch(screen, TouchPhase.Began));
		Scene.Frames(1);
		Seconds(hold);
		Input.SetTouches(new Touch(screen, TouchPhase.Ended));
		Scene.Frames(2);
		if (EngineHost.LastException != null) throw EngineHost.LastException;
	}

	public static void Tap(GameObject root, string path) { Tap(root.transform.Find(path).gameObject); }

	// The map scene (ui.txt J3, Appendix A "MapSetup children"): levels 1-6, padlocks and areas 2-3,
	// chests 1-3, the path, gestures and constraints; built inactive, then woken.
	public GameObject Map(Action<GameObject> more = null, bool step = true)
	{
		GameObject dot = Prefab("dot"), star = Prefab("star");
		GameObject map = Build("Map", "decorator/coins", "decorator/cash", "decorator/special", "tutorial/text", "locationClick", "locationUnlock");
		map.SetActive(false);
		map.transform.position = Vector3.zero;
		AddonsDecorator decorator = Add<AddonsDecorator>(map, "decorator");
		decorator.coinsPrefab = Prefab("coin");
		decorator.cashPrefab = Prefab("dollar");
		decorator.boostersPrefabs = new GameObject[0];
		decorator.coinTargetPosition = map.transform.Find("decorator/coins");
		decorator.cashTargetPosition = map.transform.Find("decorator/cash");
		decorator.specialTargetPosition = map.transform.Find("decorator/special");
		for (int level = 1; level <= 6; level++) {
			GameObject node = Build("Level " + level, "levelId", "stars", "activeAnimation", "icon",
				"photoFrame/getLive", "photoFrame/name", "photoFrame/photo", "photoFrame/blank");
			node.transform.parent = map.transform;
			node.transform.position = new Vector3(level * 2.5f - 10f, -5f + level % 2, 0f);
			Text(node, "levelId");
			Add<TextSetter>(node, "photoFrame/name");
			Text(node, "photoFrame/name");
			Add<Animation>(node, "activeAnimation");
			Add<Button>(node, "photoFrame/getLive");
			node.transform.Find("photoFrame").gameObject.SetActive(false);
			Add<Button>(node, "");
			MapLevelSetup setup = Add<MapLevelSetup>(node, "");
			setup.level = level;
			setup.starPrototype = star;
		}
		for (int n = 1; n <= 3; n++) {
			if (n > 1) {
				GameObject padLock = Build("padLock_" + n, "padText");
				padLock.transform.parent = map.transform;
				Text(padLock, "padText");
				Add<Button>(padLock, "");
				padLock.SetActive(false);
				Build("areaPart_" + n).transform.parent = map.transform;
				map.transform.Find("areaPart_" + n).gameObject.AddComponent<AreaSetup>();
			}
			GameObject chest = Build("treasure_" + n, "open", "closed", "chestText");
			chest.transform.parent = map.transform;
			Text(chest, "chestText");
			TreasureSetup treasure = Add<TreasureSetup>(chest, "");
			treasure.chestOpen = chest.transform.Find("open").gameObject;
			treasure.chestClose = chest.transform.Find("closed").gameObject;
			treasure.decorator = decorator;
		}
		MapLevelsPath path = map.AddComponent<MapLevelsPath>();
		path.pathElement = dot;
		MapSetup setupMap = map.AddComponent<MapSetup>();
		setupMap.path = path;
		setupMap.decorator = decorator;
		setupMap._tutorial = Text(map, "tutorial/text");
		setupMap._tutorialObject = map.transform.Find("tutorial").gameObject;
		BoxCollider box = map.AddComponent<BoxCollider>();
		box.size = new Vector3(40f, 60f, 1f);
		box.center = new Vector3(0f, 0f, 5f);
		map.AddComponent<MapConstrains>().gestures = map.AddComponent<MapGestures>();
		MapSoundController sounds = map.AddComponent<MapSoundController>();
		sounds.sounds = new[] { Add<AudioSource>(map, "locationClick"), Add<AudioSource>(map, "locationUnlock") };
		if (more != null) more(map);
		map.SetActive(true);
		if (step) Scene.Frames(1);
		return map;
	}

	// The HUD (ui.txt J13, Appendix A "HUDSetup") under a parent holding the sounds and the music.
	public T Hud<T>() where T : HUDSetup
	{
		GameObject holder = new GameObject("hudHolder", typeof(SoundsArray), typeof(AudioSource));
		GameObject hud = Build("HUD", "lifeBtn", "unlimitedIcon", "nextLife/nextText", "nextLifeInfinite", "coinsBtn", "cashBtn",
			"settingsBtn", "soundBtn/idle", "soundBtn/end", "musicBtn/idle", "musicBtn/end", "totalText", "coinsText", "cashText",
			"lifeText", "lifeCounterText", "scoreText");
		hud.SetActive(false);
		hud.transform.parent = holder.transform;
		foreach (Transform t in hud.GetComponentsInChildren<Transform>(true)) {
			if (t.name.EndsWith("Btn")) t.gameObject.AddComponent<Button>();
			if (t.name.EndsWith("Text")) t.gameObject.AddComponent<TextMesh>();
		}
		T setup = hud.AddComponent<T>();
		setup.coinsText = Text(hud, "coinsText");
		setup.cashText = Text(hud, "cashText");
		Add<CounterUpdate>(hud, "coinsText").currentText = setup.coinsText;
		Add<CounterUpdate>(hud, "cashText").currentText = setup.cashText;
		setup.lifeText = Text(hud, "lifeText");
		setup.lifeCounterText = Text(hud, "lifeCounterText");
		setup.scoreText = Text(hud, "scoreText");
		setup.nextLifeNormalContainer = hud.transform.Find("nextLife");
		setup.nextLifeInfiniteContainer = hud.transform.Find("nextLifeInfinite");
		hud.SetActive(true);
		Scene.Frames(1);
		return setup;
	}
}

// Plays the loaded levels' part: records every level loaded (additively or not) and builds the
// content a test gives for it.
public class Levels : MonoBehaviour
{
	public static readonly List<string> Loaded = new List<string>();
	public static readonly Dictionary<string, Action> Content = new Dictionary<string, Action>();

	public static void Watch()
	{
		if (EngineHost.LevelNames.Count == 0) EngineHost.LevelNames.AddRange(new[] { "Boot", "Loader", "Map", "Game", "Promo" });
		Loaded.Clear();
		Content.Clear();
		DontDestroyOnLoad(new GameObject("levels", typeof(Levels)));
	}

	void OnLevelWasLoaded(int index)
	{
		Action content;
		Loaded.Add(EngineHost.LevelNames[index]);
		if (Content.TryGetValue(EngineHost.LevelNames[index], out content)) content();
	}
}
