/*
 * Task step that asks StoreService.removeItems to remove power-ups. On success it raises complete.
 * On failure it raises a ConnectionProblemEvent and then fail. Either way the component destroys
 * itself.
 */
using Amf;
using UnityEngine;

public class RemoveItemRemote : BaseBehaviour, ITask {
	
	private RemoteManager _remoteManager;
	[HideInInspector]
	public Amf3Array powerupToRemove;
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
	
	public void Execute ()
	{
		Amf3Array powerupsToRemoveArray = new Amf3Array();
		// powerupToRemove is itself an Amf3Array and becomes the only element of the argument
		// list, so the request carries a nested array.
		powerupsToRemoveArray.DenseArray.Add(powerupToRemove);
		
		AMFRequest request = new AMFRequest("StoreService", "removeItems", powerupsToRemoveArray);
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
	
	
	private void onRemoteFail (object data)
	{
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		if(fail != null){
			fail(this);
		}
		Destroy(this);
	}
}
