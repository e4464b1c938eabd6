/*
 * Game-scene HUD that fills the score caption and next-life caption from the game model's texts
 * and opens the game settings popup.
 */
using UnityEngine;

public class GameHUDSetup : HUDSetup {
	protected override void textsUpdate(IEvent evt) {
		gameObject.transform.FindChild("totalText").GetComponent<TextMesh>().text = _gameModel.GetText("text_score");

		_nextText.text = _gameModel.GetText("text_nextLifeIn");
	}

	protected override void showSettings(GameObject button) {
		GameObject popup = _popupManager.CreatePopup("GameSettings_popup");

		_popupManager.ShowPopup(popup);
	}
}
