/*
 * Sends powerUp, wrapped as the single argument, to StoreService.removeItems and reports the
 * outcome through onComplete. The reply's wrapped bool is passed on as it is. A failed call
 * reports false, the same value as a refused removal, and raises no ConnectionProblemEvent.
 */
using UnityEngine;
using System;
using Amf;

public class UpdatePowerUpInGame : BaseBehaviour {
	
	private RemoteManager _remoteManager;
	[HideInInspector]public Amf3Array powerUp;
	
	public Action<bool> onComplete;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
	}
	
	protected override void Clean()
	{
		_remoteManager = null;
		onComplete = null;
	}
	
	public void Execute ()
	{
		Amf3Array remoteArgs = new Amf3Array();
		remoteArgs.DenseArray.Add(powerUp);
		
		AMFRequest request = new AMFRequest("StoreService", "removeItems", remoteArgs);
		request.successHandler += onRemoteResponse;
		request.failHandler += onRemoteFail;
		_remoteManager.Call(request);
	}
	
	private void onRemoteResponse(object data)
	{
		object content = ((AMFResponse)data).body.Content;
		bool result = (bool)((Amf3Wrapper)content).Content;
		
		if(onComplete != null){
			onComplete(result);
		}
		
	}
	
	private void onRemoteFail(object data)
	{
		if(onComplete != null){
			onComplete(false);
		}
	}
}
