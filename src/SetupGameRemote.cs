/*
 * Task step that calls InitService.setup. If the reply reports consecutive days, it creates a
 * daily bonus popup for that day and passes it to the PopupManager. Success and failure both raise
 * complete and destroy the component, so a failed setup does not stop the task chain.
 */
using UnityEngine;
using Amf;

public class SetupGameRemote : BaseBehaviour, ITask
{
	private RemoteManager _remoteManager;
	private PopupManager _popupManager;
	
	public event OnTaskDelegate complete;
	public event OnTaskDelegate fail;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
		_popupManager = _mainObject.GetComponent<PopupManager>();
	}

	protected override void Clean()
	{
		_remoteManager = null;
		_popupManager = null;
	}

	public void Execute()
	{	
		Amf3Array remoteArgs = new Amf3Array();
		AMFRequest request = new AMFRequest("InitService", "setup", remoteArgs);
		request.successHandler += onRemoteSuccess;
		request.failHandler += onRemoteFail;
		_remoteManager.Call(request);
	}

	private void onRemoteSuccess (object data)
	{
		object content = ((AMFResponse)data).body.Content;
		int days = (int)Resolver.Resolve(content, "consecutiveDays");
		// Example: consecutiveDays 3 gives a DailyBonus_popup with currentDay 3; 0 adds no popup.
		if(days > 0){
			GameObject popup = _popupManager.CreatePopup("DailyBonus_popup");
			popup.GetComponent<DailyBonusPopup>().currentDay = days;
			_popupManager.AddPopup(popup);
		}
		
		complete(this);
		Destroy(this);
	}
	

	
	private void onRemoteFail(object data)
	{
		// No ConnectionProblemEvent is raised on this path, unlike the other remote steps.
		complete(this);
		Destroy(this);
	}
}
