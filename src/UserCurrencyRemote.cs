/*
 * Sends coins, cash and lives, in that order, to UserService.saveUserCurrency. The reply is
 * ignored; only a failure raises a ConnectionProblemEvent. The component destroys itself right
 * after the call, so each instance sends once.
 */
using UnityEngine;
using Amf;

public class UserCurrencyRemote : BaseBehaviour {
	
	[HideInInspector]public int coins;
	[HideInInspector]public int cash;
	[HideInInspector]public int lives;
	private RemoteManager _remoteManager;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
	}
	
	
	public void Execute()
	{
		Amf3Array remoteArgs = new Amf3Array();
		remoteArgs.DenseArray.Add(coins);
		remoteArgs.DenseArray.Add(cash);
		remoteArgs.DenseArray.Add(lives);
			
		AMFRequest request = new AMFRequest("UserService", "saveUserCurrency", remoteArgs);
		request.successHandler += onRemoteResponse;
		request.failHandler += onRemoteFail;
		_remoteManager.Call(request);
		Destroy(this);
	}
	
	private void onRemoteResponse(object data)
	{
		
	}
	
	private void onRemoteFail(object data)
	{
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
	}

}
