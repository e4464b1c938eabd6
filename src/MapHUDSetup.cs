/*
 * Map variant of HUDSetup: it fills the total-score and next-life texts from the game model and
 * opens the MapSettings pop-up from the settings button.
 */
using UnityEngine;

public class MapHUDSetup : HUDSetup
{
    protected override void textsUpdate(IEvent evt)
    {
        transform.FindChild("totalText").GetComponent<TextMesh>().text = _gameModel.GetText("text_totalScore");
        _nextText.text = _gameModel.GetText("text_nextLifeIn");
    }

    protected override void showSettings(GameObject button)
    {
        GameObject popupGO = _popupManager.CreatePopup("MapSettings_popup");
        _popupManager.ShowPopup(popupGO);
    }
}
