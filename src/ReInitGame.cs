/*
 * Reloads game state and returns to the map: a switch to Loader, then the Facebook, gifts, random
 * friends, init and setup steps again. Map is then loaded as a full replacement rather than
 * additively, followed by start popups. Launch queues and starts the chain.
 */
using UnityEngine;

public class ReInitGame : BaseBehaviour {

	private TaskManager _taskManager;
	/// <summary>
	/// When false, the component stays attached after Launch has queued and started the tasks; when
	/// true, Launch removes it.
	/// </summary>
	public bool destroyOnFinish = true;
	
	protected override void Init()
	{
		_taskManager = _mainObject.GetComponent<TaskManager>();
	}
	
	
	public void Launch ()
	{
		SceneChange sceneChange = _mainObject.AddComponent<SceneChange>();
		SceneChange mapScene = _mainObject.AddComponent<SceneChange>();
		CheckFacebook checkFacebook = _mainObject.AddComponent<CheckFacebook>();
		CheckGifts checkGifts = _mainObject.AddComponent<CheckGifts>();
		UpdateRandomFriends updateRandomFriends = _mainObject.AddComponent<UpdateRandomFriends>();
		InitGameRemote initGame = _mainObject.AddComponent<InitGameRemote>();
		SetupGameRemote setupGame = _mainObject.AddComponent<SetupGameRemote>();
		StartPopups startPopups = _mainObject.AddComponent<StartPopups>();
		
		sceneChange.newScene = "Loader";
		mapScene.newScene = "Map";
		mapScene.additively = false;
		_taskManager.AddTask(sceneChange, 0, -1);
		_taskManager.AddTask(checkFacebook, 1, -1);
		_taskManager.AddTask(checkGifts, 2, -1);
		_taskManager.AddTask(updateRandomFriends, 3, -1);
		_taskManager.AddTask(initGame, 4, -1);
		_taskManager.AddTask(setupGame, 5, -1);
		_taskManager.AddTask(mapScene, 6, -1);
		_taskManager.AddTask(startPopups, 7, -1);
		
		_taskManager.StartTasks();
		
		if(destroyOnFinish)
			Destroy(this);
	}

}
