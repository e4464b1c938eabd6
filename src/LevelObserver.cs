/// <summary>
/// Told by LevelControl about scrolling, changes of the bubbles on the level and the undo state.
/// </summary>
public interface LevelObserver
{
	void OnLevelScrollBegin();
	void OnLevelScrollEnd();
	void OnBubblesOnLevelChange();
	void OnUndoStateChange();
}
