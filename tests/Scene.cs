// Test helper: plays the scene's part (the objects a scene or prefab holds) on a fresh engine.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene {

	// Build("Popup", "bg", "buttons/close") makes Popup with children bg and buttons, close under buttons.
	public static GameObject Build(string root, params string[] paths)
	{
		GameObject rootObject = new GameObject(root);
		foreach(string path in paths){
			Transform parent = rootObject.transform;
			foreach(string name in path.Split('/')){
				Transform child = parent.Find(name);
				if(child == null){
					child = new GameObject(name).transform;
					child.parent = parent;
				}
				parent = child;
			}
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
