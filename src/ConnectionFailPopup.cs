/*
 * Popup whose close button, wired in Start, hides the last shown popup through the PopupManager
 * that Init fetched from the main object.
 */
using UnityEngine;

public class ConnectionFailPopup : BaseBehaviour
{
	//Components
	private PopupManager _popupManager;
	
	protected override void Init()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
	}
	
	protected override void Clean()
	{
		_popupManager = null;
	}
	
	private void Start()
	{
		Button closeBtn = gameObject.transform.FindChild( "closeBtn" ).GetComponent<Button>();
		closeBtn.onTapEnd += close;
	}
	
	private void close( GameObject button )
	{
		_popupManager.HideLastPopup();
	}
}
