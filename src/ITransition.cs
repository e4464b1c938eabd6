// A scene change effect that SceneManager runs in, then out (SceneFadeTranstion implements it).
public interface ITransition {
	
	event OnTrasitionDelegate finishInHandler;
	event OnTrasitionDelegate finishOutHandler;
	
	void TransitionIn();
	void TransitionOut();
}
