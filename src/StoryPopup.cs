/*
 * Story popup that fills three localized story texts, each with a shadow copy, and hides itself
 * through the popup manager when closeBtn is tapped.
 */
using UnityEngine;

public class StoryPopup : BaseBehaviour {	
	protected PopupManager _popupManager;
	private GameModel _gameModel;
	
	protected override void Init() {
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
	}
	
	protected override void Clean() {
		_popupManager = null;
	}
	
	private void Start() {
		
		Button closeBtn = gameObject.transform.FindChild("closeBtn").GetComponent<Button>();
		closeBtn.onTapEnd += close;
		
		// Each text and its shadow get the same string wrapped by ConversionUtils.lineWrap, with
		// widths 40, 25 and 60 for boards 1 to 3, so the shadow always matches its text.
		transform.FindChild("text1").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("story_board_1"),40,true);
		transform.FindChild("text1Shadow").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("story_board_1"),40,true);
		
		transform.FindChild("text2").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("story_board_2"),25,true);
		transform.FindChild("text2Shadow").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("story_board_2"),25,true);
		
		transform.FindChild("text3").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("story_board_3"),60,true);
		transform.FindChild("text3Shadow").gameObject.GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText("story_board_3"),60,true);
	}
	
	private void close(GameObject button) {
		_popupManager.HideLastPopup();
		// _gameModel is released here because Clean only clears the popup manager.
		_gameModel = null;
	}
}
