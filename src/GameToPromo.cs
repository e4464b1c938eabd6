/*
 * Marks the promotion as displayed, then queues and starts a single switch to the Promo scene,
 * drops its TaskManager reference and removes itself.
 */
using UnityEngine;

public class GameToPromo : BaseBehaviour {

	private TaskManager _taskManager;
	
	protected override void Init()
	{
		_taskManager = _mainObject.GetComponent<TaskManager>();
	}
	
	public void Launch ()
	{
		PromotionLocalSettings.Instance.MarkPromotionAsDisplayed();
		
		SceneChange promoScene = _mainObject.AddComponent<SceneChange>();
		promoScene.newScene = "Promo";
		_taskManager.AddTask(promoScene, 0, -1);
		_taskManager.StartTasks();
		_taskManager = null;
		
		Destroy(this);
	}
	
}
