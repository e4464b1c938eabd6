/*
 * Sends a server purchase of pre-level power-ups: Execute posts StoreService.purchaseItems with
 * powerupToSend and cost, which the caller sets first. Success ignores the response body. Both
 * outcomes notify any subscribers and destroy the component.
 */
using UnityEngine;
using Amf;

public class PreLevelPowerupsRemote : BaseBehaviour, ITask
{
	private RemoteManager 	_remoteManager;
	
	[HideInInspector]
	public Amf3Array powerupToSend;
	[HideInInspector]
	public int cost;
	
	public event OnTaskDelegate complete;
	public event OnTaskDelegate fail;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
	}
	
	protected override void Clean()
	{
		_remoteManager = null;
	}
	
	public void Execute()
	{
		Amf3Array body = new Amf3Array();
		body.DenseArray.Add(powerupToSend);
		body.DenseArray.Add(cost);
			
		AMFRequest request = new AMFRequest("StoreService", "purchaseItems", body);
		request.successHandler += onRemoteSuccess;
		request.failHandler += onRemoteFail;
		
		_remoteManager.Call(request);
	}
	
	
	
	private void onRemoteSuccess(object data)
	{
		if(complete != null){
			complete(this);
		}
		Destroy(this);
	}
	
	private void onRemoteFail(object data)
	{
		// data is cast to string, so a failure payload must be a string or null.
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		if(fail != null){
			fail(this);
		}
		Destroy(this);
	}
}
