/*
 * Level-win popup that fills both the standard success text and the coming-soon text, then hides
 * one of them. It hides the standard text when finalLevel is set and the coming-soon text
 * otherwise.
 */
using UnityEngine;
using BubbleLand;

public class WinPopup : BaseBehaviour {

	protected PopupManager _popupManager;
	private GameModel _gameModel;


	public TextMesh textStandard;
	public TextMesh textFinal;
	public bool finalLevel;
	
	
	protected override void Init() {		
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
	}
	
	protected override void Clean() {		
		_popupManager = null;		
	}
	
	private void Start() {
		
		textStandard.text = _gameModel.GetText("text_levelSuccess");
		// The coming-soon text passes through replaceNewLineSpecialString before it is displayed.
		textFinal.text = ConversionUtils.replaceNewLineSpecialString(_gameModel.GetText("text_comingSoon"));
		
		if (finalLevel) {
			textStandard.gameObject.SetActive(false);
		} else {
			textFinal.gameObject.SetActive(false);
		}
	}

	private void close(GameObject button) {
		
		_popupManager.HideLastPopup();
		_gameModel = null;	
	}
}
