/*
 * Info popup that sets a fixed title, line-wraps its description and closes through the popup
 * manager.
 */
using UnityEngine;
using GarraVel;
using System;

public class InfoPopup : BaseBehaviour
{
    private PopupManager _popupManager;
    public TextMesh titleText;
    public TextMesh descriptionText;
	
	protected override void Init()
    {
    	_popupManager = _mainObject.GetComponent<PopupManager>();
	}
	
	protected override void Clean()
    {
    	_popupManager = null;
	}
	
    // Use this for initialization
    void Start()
    {
        titleText.text = "INFO";
        // Wraps the text already in the TextMesh at 55, so that text must be set before Start.
        descriptionText.text = ConversionUtils.lineWrap(descriptionText.text, 55, true);
		
        Button closeButton = base.gameObject.transform.FindChild("closeBtn").gameObject.GetComponent<Button>();
        closeButton.onTapEnd += new Action<GameObject>(close);		
    }
    private void close(GameObject button)
    {
        _popupManager.HideLastPopup();
    }

}
