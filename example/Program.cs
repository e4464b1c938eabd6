// The start: does the engine's and the boot scene's part (see README) and no more. It builds the main
// object the boot scene holds, adds Bootstrap, and runs frames until the boot task chain has ended.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program {

	public static int Main()
	{
		// The boot scene's camera. Loaded levels have no content in this stand-in, so it is kept as the
		// camera the Loader scene would bring.
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		UnityEngine.Object.DontDestroyOnLoad(camera);

		// The main object; BubbleAgeManager registers the managers added before it, and SoundKeeper
		// reads the PersistentData it adds. apiConfig is not serialized, so the scene leaves it null.
		GameObject main = new GameObject("Main", typeof(RemoteManager), typeof(SceneManager), typeof(TaskManager),
			typeof(PopupManager), typeof(AtlasManager), typeof(EventManager), typeof(ButtonManager));
		main.tag = "GameController";
		main.AddComponent<BubbleAgeManager>();
		main.AddComponent<SoundKeeper>();

		// The popups the boot chain creates (CheckFacebook, SetupGameRemote) are prefabs on the PopupManager.
		PopupManager popupManager = main.GetComponent<PopupManager>();
		foreach(string name in new[] { "Facebook_Connection_popup", "DailyBonus_popup" }){
			GameObject prefab = new GameObject(name);
			prefab.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(prefab); // a prefab is an asset: loading a level does not remove it
			popupManager.popups.Add(new NamePrefabPair { name = name, prefab = prefab });
		}
		popupManager.popups[1].prefab.AddComponent<DailyBonusPopup>();

		string problem = null;
		main.GetComponent<EventManager>().AddHandler(BubbleConsts.CONNECTION_PROBLEM_EVENT, e => problem = ((ConnectionProblemEvent)e).messageToSend);
		new GameObject("Bootstrap").AddComponent<Bootstrap>().loadLevel = "Loader";

		// Every task removes itself when done and StartPopups is the last one; a failing task first
		// dispatches ConnectionProblemEvent.
		Stopwatch clock = Stopwatch.StartNew();
		int frame = 0;
		while(problem == null && (frame == 0 || main.GetComponent<StartPopups>() != null) && clock.Elapsed.TotalSeconds < 60){
			EngineHost.Step(1 / 30f);
			frame++;
			Thread.Sleep(10);
		}
		EngineHost.Step(1 / 30f);

		string end = problem != null ? "a task failed: " + problem
			: main.GetComponent<StartPopups>() == null ? "all tasks done"
			: "not ended after 60 s";
		Console.WriteLine("Boot chain ended after " + frame + " frames: " + end);
		if(problem == null && main.GetComponent<StartPopups>() == null){
			BubbleAgeManager app = main.GetComponent<BubbleAgeManager>();
			UserModel user = (UserModel)app.GetModel("User");
			GameModel game = (GameModel)app.GetModel("Game");
			ConfigModel config = (ConfigModel)app.GetModel("Config");
			Console.WriteLine("Models: user " + user.Id + ", coins " + user.Coins + ", cash " + user.Cash + ", max level " + user.MaxLevel
				+ ", lives " + game.lives + "/" + game.maxLives + ", " + config.LevelsNumber + " levels, billing " + config.isBillingSupported);
		}
		return problem == null && main.GetComponent<StartPopups>() == null ? 0 : 1;
	}
}
