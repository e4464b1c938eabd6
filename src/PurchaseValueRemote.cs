/*
 * Asks StoreService.purchaseValue, with no arguments, for a yes-or-no answer and hands it to
 * onComplete. A failed call raises a ConnectionProblemEvent with the failure text and then invokes
 * onFail. Both callbacks are optional.
 */
using UnityEngine;
using System;
using Amf;

public class PurchaseValueRemote : BaseBehaviour
{
	private RemoteManager _remoteManager;
	public Action<bool> onComplete;
	public Action onFail;
	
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
		AMFRequest request = new AMFRequest("StoreService", "purchaseValue", new Amf3Array());
		request.successHandler += onRemoteResponse;
		request.failHandler += onRemoteFail;
		_remoteManager.Call(request);
	}
	
	private void onRemoteResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		// The content must be an Amf3Wrapper that holds a boxed bool; any other shape throws
		// InvalidCastException here.
		bool result = (bool)((Amf3Wrapper)content).Content;
		if(onComplete != null){
			onComplete(result);
		}
	}
	
	private void onRemoteFail(object data)
	{
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		
		if(onFail != null){
			onFail();
		}
	}
}
