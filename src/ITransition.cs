// Missing from the project, written from its callers (SceneFadeTranstion implements it): a scene
// change effect that SceneManager runs in, then out.
public interface ITransition {
	
	event OnTrasitionDelegate startInHandler;
	event OnTrasitionDelegate finishInHandler;
	event OnTrasitionDelegate startOutHandler;
	event OnTrasitionDelegate finishOutHandler;
	
	void TransitionIn();
	void TransitionOut();
}
