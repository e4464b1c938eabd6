/*
 * Opens the Story pop-up through the main object's PopupManager when this object's Button reports
 * tap end. Init must run before a tap so the manager is set.
 */
using UnityEngine;

public class StoryHUD : BaseBehaviour
{
    private PopupManager _popupManager;

    protected override void Init()
    {
        _popupManager = _mainObject.GetComponent<PopupManager>();
    }

    protected override void Clean()
    {
        _popupManager = null;
    }
	
	private void Start () 
    {
        Button button = gameObject.GetComponent<Button>();
        button.onTapEnd += showStory;
	}

    private void showStory(GameObject button)
    {
        GameObject popupGO = _popupManager.CreatePopup("Story_popup");
        _popupManager.ShowPopup(popupGO);
    }
}
