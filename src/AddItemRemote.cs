/*
 * Sends item counts to StoreService.addItems and reports the server's boolean answer through
 * onComplete. A failed call reports false. In both cases the component destroys itself after the
 * callback, so each instance serves one request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amf;

public class AddItemRemote : BaseBehaviour
{
	private RemoteManager 		_remoteManager;

	public System.Action<bool> 	onComplete;
	public Dictionary<string, int>	itemsDataToSend;
	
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
		Amf3Array args = new Amf3Array(), item = new Amf3Array();

		// Every key becomes a field of one associative array, which goes out as the single dense
		// argument; itemsDataToSend must not be null.
		foreach(var itemData in itemsDataToSend) {
			item.AssociativeArray.Add( itemData.Key, itemData.Value );
		}

		args.DenseArray.Add( item );

		AMFRequest request = new AMFRequest( "StoreService",
		                                    "addItems",
		                                    		args);
		request.successHandler += onRemoteSuccess;
		request.failHandler += onRemoteFail;
		
		_remoteManager.Call(request);
	}

	private void onRemoteSuccess( object data )
	{
		AMFResponse response = (AMFResponse) data;
		
		// The body must wrap a bool, or this cast throws before onComplete runs.
		bool result = (bool) ((Amf3Wrapper) response.body.Content).Content;

		if( onComplete != null )
		{
			onComplete( result );
		}

		Destroy(this);
	}

	private void onRemoteFail( object data )
	{
		if( onComplete != null )
		{
			onComplete( false );
		}

		Destroy(this);
	}
}
