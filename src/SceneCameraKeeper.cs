/*
 * If a fade transition is on the main object, gives it the scene's main camera as nextCamera and
 * disables that camera until the fade-in enables it again.
 */
using UnityEngine;

public class SceneCameraKeeper : BaseBehaviour {

	protected override void Init ()
	{
		SceneFadeTranstion sceneFade = _mainObject.GetComponent<SceneFadeTranstion>();
		if(sceneFade != null){
			sceneFade.nextCamera = Camera.main;
			Camera.main.enabled = false;
		}
	}
}
