// The boot scene as the start and the tests build it: its camera and the main object with the manager
// components the scene puts on it.
using UnityEngine;

public static class BootScene {

	public static GameObject Build()
	{
		// Loaded levels have no content in this stand-in, so the camera is kept as the one the Loader
		// scene would bring.
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		UnityEngine.Object.DontDestroyOnLoad(camera);

		// BubbleAgeManager registers the managers added before it, and SoundKeeper reads the PersistentData
		// it adds. apiConfig is not serialized, so the scene leaves it null.
		GameObject main = new GameObject("Main", typeof(RemoteManager), typeof(SceneManager), typeof(TaskManager),
			typeof(PopupManager), typeof(AtlasManager), typeof(EventManager), typeof(ButtonManager));
		main.tag = "GameController";
		main.AddComponent<BubbleAgeManager>();
		main.AddComponent<SoundKeeper>();
		return main;
	}

	// The popups the boot chain creates (CheckFacebook, SetupGameRemote), as prefabs on the PopupManager.
	public static void AddBootPopups(GameObject main)
	{
		PopupManager popupManager = main.GetComponent<PopupManager>();
		foreach(string name in new[] { "Facebook_Connection_popup", "DailyBonus_popup" }){
			GameObject prefab = new GameObject(name);
			prefab.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(prefab); // a prefab is an asset: loading a level does not remove it
			popupManager.popups.Add(new NamePrefabPair { name = name, prefab = prefab });
		}
		popupManager.popups[1].prefab.AddComponent<DailyBonusPopup>();
	}
}
