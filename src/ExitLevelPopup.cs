/*
 * Asks whether to leave the current level. Init gathers the popup manager, the game model and the
 * GamePlayUserData on the '-MainComponents' object. Start writes localized captions into both the
 * idle and end states of each button and wires the exit, resume and close buttons. Exit moves
 * either to the promotion screen or to the map and resets the popup manager; resume and close only
 * hide the last popup.
 */
using UnityEngine;


public class ExitLevelPopup : BaseBehaviour
{
	private PopupManager _popupManager;
	private GameModel _gameModel;
	private GamePlayUserData _userData;
	
	public ExitLevelPopup() {}
	
	protected override void Init ()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_gameModel = _mainController.GetModel("Game") as GameModel;
		// Looked up by name during Init, so that object must already exist in the scene when this
		// popup initialises.
		_userData = GameObject.Find("-MainComponents").GetComponent<GamePlayUserData>();
	}
	
	protected override void Clean ()
	{
		_popupManager = null;
		_gameModel = null;
	}
	
	private void Start()
	{
		Button exitButton = gameObject.transform.FindChild("exitBtn").GetComponent<Button>();
		Button resumeButton = gameObject.transform.FindChild("resumeBtn").GetComponent<Button>();
		
		gameObject.transform.FindChild("popupNameText").GetComponent<TextMesh>().text = _gameModel.GetText("label_exit");
		gameObject.transform.FindChild("popupNameTextShadow").GetComponent<TextMesh>().text = _gameModel.GetText("label_exit");
		// Description wrapped at 40 characters per line.
		gameObject.transform.FindChild("descriptionText").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("info_exit"), 40, true);
		exitButton.transform.FindChild("idle").gameObject.transform.FindChild("exitButtonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_exitNow");
		exitButton.transform.FindChild("end").gameObject.transform.FindChild("exitButtonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_exitNow");
		resumeButton.transform.FindChild("idle").gameObject.transform.FindChild("resumeButtonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_resume");
		resumeButton.transform.FindChild("end").gameObject.transform.FindChild("resumeButtonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_resume");
		Button closeButton = gameObject.transform.FindChild("closeBtn").GetComponent<Button>();
		
		exitButton.onTapEnd += exit;
		resumeButton.onTapEnd += close;
		closeButton.onTapEnd += close;
	}
	
	private void exit( GameObject button )
	{
		// Levels above 11 go to the promotion screen only when automatic promotion display is on.
		// For example, level 12 with the setting on launches GameToPromo, while level 11 always
		// launches GameToMap.
		if (_userData.CurrentLevelNumber > 11 && PromotionLocalSettings.Instance.ShouldDisplayPromotionAutomaticly) {
			_mainObject.AddComponent<GameToPromo>().Launch();
		} else {
			_mainObject.AddComponent<GameToMap>().Launch();
		}
		// Reset runs after the transition component has been launched.
		_popupManager.Reset();
	}
	
	private void close( GameObject button )
	{
		_popupManager.HideLastPopup();
	}
}
