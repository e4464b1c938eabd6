/*
 * Queues the move from the map into a game: a switch to Loader, one lives call, then Game loaded
 * additively on top. Launch starts the chain and removes this component.
 */
using UnityEngine;

public class LevelToGame : BaseBehaviour {
	
	private TaskManager _taskManager;
	private GameModel _gameModel;
	
	protected override void Init()
	{
		_taskManager = _mainObject.GetComponent<TaskManager>();
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
	}

	
	protected override void Clean()
	{
		_taskManager = null;
		_gameModel = null;
	}
	
	public void Launch ()
	{
		SceneChange sceneChange = _mainObject.AddComponent<SceneChange>();
		SceneChange gameScene = _mainObject.AddComponent<SceneChange>();
				
		sceneChange.newScene = "Loader";
		gameScene.newScene = "Game";
		gameScene.additively = true;
		_taskManager.AddTask(sceneChange, 0, -1);
		
		// If free lives are above zero after the int cast, the lives are only refreshed; otherwise
		// a life is removed on the server before the game scene loads.
		if((int)_gameModel.freeLives > 0){
			_taskManager.AddTask(_mainObject.AddComponent<GetLivesRemote>(), 1, -1);
		}else{
			_taskManager.AddTask(_mainObject.AddComponent<RemoveLifeRemote>(), 1, -1);
		}
		_taskManager.AddTask(gameScene, 2, -1);
		_taskManager.StartTasks();
		
		Destroy(this);
	}
}
