using UnityEngine;

// Runs the transition in, loads the level behind it, then runs the transition out.
public class SceneManager : MonoBehaviour {
	
	public void ChangeScene(string sceneName, ITransition transition)
	{
		change(sceneName, transition, false);
	}
	
	public void ChangeSceneAdditively(string sceneName, ITransition transition)
	{
		change(sceneName, transition, true);
	}
	
	private void change(string sceneName, ITransition transition, bool additively)
	{
		OnTrasitionDelegate loadLevel = null;
		loadLevel = delegate() {
			transition.finishInHandler -= loadLevel;
			if(additively){
				Application.LoadLevelAdditive(sceneName);
			}else{
				Application.LoadLevel(sceneName);
			}
			useCamera(transition);
			transition.TransitionOut();
		};
		useCamera(transition);
		transition.finishInHandler += loadLevel;
		transition.TransitionIn();
	}
	
	// A scene's SceneCameraKeeper hands its camera to the fade; a level loaded here has no content,
	// so the fade gets the camera that is there (it needs one at the end of the fade in and for the
	// fade out).
	private void useCamera(ITransition transition)
	{
		SceneFadeTranstion fade = transition as SceneFadeTranstion;
		if(fade != null && fade.nextCamera == null){
			Camera[] cameras = Camera.allCameras;
			fade.nextCamera = Camera.main != null ? Camera.main : cameras[cameras.Length - 1];
		}
	}
}
