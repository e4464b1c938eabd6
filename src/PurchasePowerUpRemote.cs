/*
 * Buys one unit of the power-up named powerUpName from the server through
 * StoreService.purchaseItems and passes the server's yes/no answer to onComplete. A failed request
 * dispatches a ConnectionProblemEvent and never calls onComplete. Both paths destroy the
 * component.
 */
using UnityEngine;
using Amf;

public class PurchasePowerUpRemote : BaseBehaviour {

	private RemoteManager 	_remoteManager;
	
	[HideInInspector]
	public string powerUpName;
	
	public System.Action<bool> onComplete;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
	}
	
	protected override void Clean()
	{
		_remoteManager = null;
		
		onComplete = null;
	}
	
	public void Execute()
	{
		Amf3Array body = new Amf3Array();
		Amf3Array powerUps = new Amf3Array();
		// The item map holds the name with a quantity of 1, for example {powerUpName: 1}.
		powerUps.AssociativeArray.Add(powerUpName, 1);
		body.DenseArray.Add(powerUps);
			
		AMFRequest request = new AMFRequest("StoreService", "purchaseItems", body);
		request.successHandler += onRemoteResponse;
		request.failHandler += onRemoteFail;
		
		_remoteManager.Call(request);
	}
	
	
	
	private void onRemoteResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		
		// The body must wrap a boxed bool, or this cast throws.
		bool response = (bool)((Amf3Wrapper)content).Content;
		if (onComplete != null) {
			onComplete(response);
		}
	
		Destroy(this);
	}
	
	private void onRemoteFail(object data)
	{
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		Destroy(this);
	}
}
