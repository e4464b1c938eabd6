// Test helper: the map scene, the HUD and the popups as the UI code finds them (ui.txt Appendix A),
// on top of Scene.Main(), with the models filled by InitGameRemote from an in-process game server.
// Every built object gets its own spot under the orthographic camera, so a tap hits one collider.
using System;
using System.Threading;
using Amf;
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
		UIScene s = new UIScene();
		s.main = Scene.Main();
		spot = 0;
		LanguageSettings.CURRENT_LANGUAGE = "en";
		Camera camera = Camera.main;
		camera.orthographic = true;
		camera.orthographicSize = 20;
		camera.transform.position = new Vector3(0, 0, -10);
		s.prefabs = new GameObject("prefabs");
		s.prefabs.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(s.prefabs);
		s.server = new GameServer(0);
		s.server.State.Clock = () => 1e9;
		WWW.BaseAddress = s.server.BaseAddress;
		s.account = s.server.State.AddUser(null);
		if (setup != null) setup(s);
		Amf3Object credentials = new Amf3Object();
		credentials["fbId"] = s.account.Id;
		credentials["password"] = (s.account.Id + "PASSWORD_SALT_PLACEHOLDER").toMD5();
		AMFRequest.ClearGlobalHeaders();
		AMFRequest.addGlobalHeader("data", false, credentials);
		s.main.GetComponent<RemoteManager>().url = "http://api.example" + GameServer.MobileGateway;
		BubbleAgeManager app = s.main.GetComponent<BubbleAgeManager>();
		s.user = (UserModel)app.GetModel("User");
		s.game = (GameModel)app.GetModel("Game");
		s.config = (ConfigModel)app.GetModel("Config");
		s.Run(s.main.AddComponent<InitGameRemote>());
		return s;
	}

	public void Dispose() { server.Dispose(); }

	// Runs one task through the TaskManager and waits for it to end.
	public void Run(ITask task)
	{
		bool done = false;
		task.complete += t => done = true;
		task.fail += t => done = true;
		main.GetComponent<TaskManager>().AddTask(task, 0, -1);
		main.GetComponent<TaskManager>().StartTasks();
		Until(() => done);
	}

	// Steps frames, giving the server time to answer, until the condition holds.
	public static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++) {
			Scene.Frames(1);
			Thread.Sleep(1);
		}
		if (EngineHost.LastException != null) throw EngineHost.LastException;
		Assert.True(done());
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

	// A popup prefab registered by name with the PopupManager, its buttons (names ending in "Btn") wired.
	public GameObject Popup(string name, params string[] paths)
	{
		GameObject go = Build(name, paths);
		go.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(go);
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
			if (t.name.EndsWith("Btn")) t.gameObject.AddComponent<Button>();
		}
		main.GetComponent<PopupManager>().popups.Add(new NamePrefabPair { name = name, prefab = go });
		return go;
	}

	public GameObject Shown(string name)
	{
		Transform t = main.transform.Find(name + "(Clone)");
		return t != null && t.gameObject.activeSelf ? t.gameObject : null;
	}

	// A finger put down and lifted over the object: ButtonManager and the mouse messages see it.
	public static void Tap(GameObject target, float hold = 0f)
	{
		Vector2 screen = Camera.main.WorldToScreenPoint(target.transform.position);
		Input.SetTouches(new Touch(screen, TouchPhase.Began));
		Scene.Frames(1);
		Seconds(hold);
		Input.SetTouches(new Touch(screen, TouchPhase.Ended));
		Scene.Frames(1);
		if (EngineHost.LastException != null) throw EngineHost.LastException;
	}

	public static void Tap(GameObject root, string path) { Tap(root.transform.Find(path).gameObject); }

	// The map scene (ui.txt J3, Appendix A "MapSetup children"): levels 1-6, padlocks and areas 2-3,
	// chests 1-3, the path, gestures and constraints; built inactive, then woken.
	public GameObject Map(Action<GameObject> more = null)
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
		Scene.Frames(1);
		return map;
	}
}
