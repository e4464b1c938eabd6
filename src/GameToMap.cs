/*
 * Queues the trip back to the map: a plain switch to the Loader scene, a lives refresh, Map loaded
 * additively on top, treasure and invite checks, then start popups. Launch starts the chain and
 * removes this component.
 */
using UnityEngine;

public class GameToMap : BaseBehaviour {

	private TaskManager _taskManager;
	
	protected override void Init()
	{
		_taskManager = _mainObject.GetComponent<TaskManager>();
	}
	
	public void Launch ()
	{
		SceneChange sceneChange = _mainObject.AddComponent<SceneChange>();
		// Each SceneChange holds one target scene and destroys itself when its own fade ends, so
		// two separate instances are needed.
		SceneChange mapScene = _mainObject.AddComponent<SceneChange>();
		GetLivesRemote getLiveRemote = _mainObject.AddComponent<GetLivesRemote>();
		CheckInvites checkInvitesFriends = _mainObject.AddComponent<CheckInvites>();
		CheckTreasures treasureHunt = _mainObject.AddComponent<CheckTreasures>();
		StartPopups startPopups = _mainObject.AddComponent<StartPopups>();
		
		sceneChange.newScene = "Loader";
		mapScene.newScene = "Map";
		mapScene.additively = true;
		_taskManager.AddTask(sceneChange, 0, -1);
		_taskManager.AddTask(getLiveRemote, 1, -1);
		_taskManager.AddTask(mapScene, 2, -1);
		_taskManager.AddTask(treasureHunt, 3, -1);
		_taskManager.AddTask(checkInvitesFriends, 4, -1);
		_taskManager.AddTask(startPopups, 5, -1);
		
		_taskManager.StartTasks();
		
		Destroy(this);
	}
}
