/*
 * Base for popups: Init takes the PopupManager from the main object and the EventManager
 * singleton, logging an error for each one that is missing, Clean drops both, and Close asks the
 * manager to close this popup.
 */
using UnityEngine;

public class ABasePopup : BaseBehaviour {
	
	protected PopupManager popupManager;
	protected EventManager eventManager;
		
	protected override void Init(){
		base.Init ();
		popupManager = _mainObject.GetComponent<PopupManager>();
		eventManager = Singleton<EventManager>.Instance;
		
		if( popupManager == null ){
			Debug.LogError("Can't find popup manager.");
		}
		
		if( eventManager == null ){
			Debug.LogError("Can't find event manager.");
		}
	}
	
	protected override void Clean(){
		base.Clean();
		popupManager = null;
		eventManager = null;
	}
	
	public virtual void Close(){
		popupManager.ClosePopup( gameObject );
	}
}
