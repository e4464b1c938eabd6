// Test helper: plays the scene's part (the objects a scene or prefab holds) on a fresh engine.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Amf;
using BubblesServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene {

	// Build("Popup", "bg", "buttons/close") makes Popup with children bg and buttons, close under buttons.
	public static GameObject Build(string root, params string[] paths)
	{
		GameObject rootObject = new GameObject(root);
		foreach(string path in paths){
			LevelScene.Path(rootObject, path);
		}
		return rootObject;
	}

	// Clears the engine, ApplicationManager's one-instance flag and the saved data between tests
	// (dataPath: keep that saved data, as a second start of the program does).
	public static void Reset(string dataPath = null)
	{
		EngineHost.Reset();
		typeof(ApplicationManager).GetField("_existance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		EngineHost.PersistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "bubbles-test-" + Guid.NewGuid().ToString("N"));
	}

	// The boot scene (example/BootScene.cs) on a fresh engine.
	public static GameObject Main(string dataPath = null)
	{
		Reset(dataPath);
		GameObject main = BootScene.Build();
		return main;
	}

	// The models of the boot scene's main object.
	public static void Models(GameObject main, out UserModel user, out GameModel game, out ConfigModel config)
	{
		BubbleAgeManager app = main.GetComponent<BubbleAgeManager>();
		user = (UserModel)app.GetModel("User");
		game = (GameModel)app.GetModel("Game");
		config = (ConfigModel)app.GetModel("Config");
	}

	// A game server on a fixed clock with a new account, as whom every AMF call signs in.
	public static GameServer Server(out User account)
	{
		GameServer server = new GameServer(0);
		server.State.Clock = () => 1e9;
		account = server.State.AddUser(null);
		Amf3Object credentials = new Amf3Object();
		credentials["fbId"] = account.Id;
		credentials["password"] = (account.Id + "PASSWORD_SALT_PLACEHOLDER").toMD5();
		AMFRequest.ClearGlobalHeaders();
		AMFRequest.addGlobalHeader("data", false, credentials);
		return server;
	}

	// The main object's remote calls reach the server.
	public static void Connect(GameObject main, GameServer server)
	{
		WWW.BaseAddress = server.BaseAddress;
		main.GetComponent<RemoteManager>().url = "http://api.example" + GameServer.MobileGateway;
	}

	public static void Frames(int count)
	{
		for(int i = 0; i < count; i++){
			EngineHost.Step(1 / 30f);
		}
	}

	// Steps frames (at least one), giving the server time to answer, until the condition holds (at
	// most cap frames); false if it never did.
	public static bool Until(Func<bool> done, int cap = 3000)
	{
		for(int i = 0; i < cap; i++){
			Frames(1);
			if(done()){
				return true;
			}
			Thread.Sleep(5);
		}
		return false;
	}
}
