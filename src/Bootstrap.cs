/*
 * Builds the startup task chain on the shared main object and starts it. Start gets the
 * TaskManager from the main controller and attaches one component for each step: remote config,
 * language, Facebook and user checks, random friends, gifts, game init and setup, payments, an
 * additive switch to the Map scene, then start popups. It registers each step with an ascending
 * number. It loads the inspector-set loadLevel before StartTasks, then runs the device support
 * check and logs the resulting graphic prefix.
 */
using UnityEngine;

public class Bootstrap : BaseBehaviour {
	
	public string loadLevel;
	
	private void Start(){
		
		// The task manager is looked up by key on the main controller, while the device info must
		// already be a component on the main object; if either is missing, the calls below throw.
		TaskManager taskManager = _mainController.GetController(BubbleConsts.TASK_MANAGER) as TaskManager;
		DeviceSupportInfo deviceInfo = _mainObject.GetComponent<DeviceSupportInfo>();
		SceneChange sceneChange = _mainObject.AddComponent<SceneChange>();
		sceneChange.additively = true;
		APIConfigRemote apiConfigRemote = _mainObject.AddComponent<APIConfigRemote>();
		LangDetermination langDetermination = _mainObject.AddComponent<LangDetermination>();
		FacebookInitalization facebookInitializer = _mainObject.AddComponent<FacebookInitalization>();
		CheckUserRemote checkUserRemote = _mainObject.AddComponent<CheckUserRemote>();
		CheckFacebook checkFacebook = _mainObject.AddComponent<CheckFacebook>();
		CheckPayments checkPayments = _mainObject.AddComponent<CheckPayments>();
		UpdateRandomFriends updateRandomFriends = _mainObject.AddComponent<UpdateRandomFriends>();
		CheckGifts checkGifts = _mainObject.AddComponent<CheckGifts>();
		InitGameRemote initGame = _mainObject.AddComponent<InitGameRemote>();
		SetupGameRemote setupGame = _mainObject.AddComponent<SetupGameRemote>();
		StartPopups startPopups = _mainObject.AddComponent<StartPopups>();
		
		
		sceneChange.newScene = "Map";
		
		taskManager.AddTask(apiConfigRemote, 0, -1);
		taskManager.AddTask(langDetermination, 1, -1);
		taskManager.AddTask(facebookInitializer, 3, -1);
		taskManager.AddTask(checkUserRemote, 4, -1);
		taskManager.AddTask(checkFacebook, 5, -1);
		taskManager.AddTask(updateRandomFriends, 6, -1);
		taskManager.AddTask(checkGifts, 7, -1);
		taskManager.AddTask(initGame, 8, -1);
		taskManager.AddTask(setupGame, 9, -1);
		taskManager.AddTask(checkPayments, 10, -1);
		taskManager.AddTask(sceneChange, 11, -1);
		taskManager.AddTask(startPopups, 12, -1);
		
		Application.LoadLevel(loadLevel);
		taskManager.StartTasks();
		deviceInfo.Check();
		Debug.Log("Device Support: " + DeviceSupportInfo.GraphicPrefix);
		
	}
}
