// The start: does the engine's and the boot scene's part (see README) and no more. It builds the main
// object the boot scene holds, adds Bootstrap, and runs frames until the boot task chain has ended.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program {

	public static int Main()
	{
		GameObject main = BootScene.Build();
		BootScene.AddBootPopups(main);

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
