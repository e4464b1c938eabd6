using UnityEngine;
using BubblesEngine;

/// <summary>
/// The in-level helpers panel: gives the level's texts, and its undo and look-up buttons take back
/// the last shot and scroll up to the top of the level while the helper flags allow.
/// </summary>
public class HellpersController : BaseBehaviour, LevelObserver
{
	public LevelControl levelControl;
	public Button undoButton;
	public Button lookUpButton;

	private GameModel _gameModel;

	protected override void Init()
	{
		_gameModel = _mainController.GetModel("Game") as GameModel;
	}

	private void Start()
	{
		levelControl.RegisterLevelObserver(this);
		undoButton.onTapEnd += Undo;
		lookUpButton.onTapEnd += LookUp;
	}

	protected override void Clean()
	{
		if (levelControl) {
			levelControl.UnregisterLevelObserver(this);
		}
	}

	public string GetTextFromGameModel(string key)
	{
		return _gameModel.GetText(key);
	}

	private void Undo(GameObject button)
	{
		if (GamePlayUserData._helper_Undo) {
			Singleton<UndoManager>.Instance.UndoAll();
		}
	}

	private void LookUp(GameObject button)
	{
		if (GamePlayUserData._helper_LookUp) {
			levelControl.LookUp();
		}
	}

	public void OnLevelScrollBegin() { }
	public void OnLevelScrollEnd() { }
	public void OnBubblesOnLevelChange() { }
	public void OnUndoStateChange() { }
}
