// Missing from the project, written from its callers (SceneFadeTranstion implements it): a scene
// change effect that SceneManager runs in, then out.
public interface ITransition {
	
	event OnTrasitionDelegate finishInHandler;
	event OnTrasitionDelegate finishOutHandler;
	
	void TransitionIn();
	void TransitionOut();
}
