/*
 * Sends one AMF call asking GiftsService to accept the gift named in giftName, using the
 * RemoteManager found on the main object in Init. Both outcomes are only logged in debug builds;
 * complete and fail are never raised here.
 */
using UnityEngine;
using Amf;

public class AcceptGiftRemote : BaseBehaviour, ITask
{
	public	event		OnTaskDelegate complete;
	public event		OnTaskDelegate fail;
	
	
	RemoteManager		_remoteManager;
	
	/// <summary>
	/// Must be set before Execute; it is sent as the only dense argument.
	/// </summary>
	[HideInInspector]
	public string		giftName;
	
	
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
		Amf3Array arguments = new Amf3Array();
		arguments.DenseArray.Add(giftName);
		
		AMFRequest remote = new AMFRequest("GiftsService", "acceptGift", arguments);
		remote.successHandler += onRemoteResponse;
		remote.failHandler += onRemoteFail;
		
		_remoteManager.Call(remote);
	}
	
	
	
	private void onRemoteResponse(object data)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("Accept gift success: '"+giftName+"'.");
		}
	}
	
	
	private void onRemoteFail(object data)
	{
		if(Debug.isDebugBuild)
		{
			Debug.LogError("Accept gift fail: '"+giftName+"'.");
		}
	}

}
