/*
 * Asks MobileService.verifyAndroidReceipt to check a store purchase and reports the server's
 * status. Execute picks the user type from the saved Facebook id and merge flag, then sends one
 * object holding the receipt data and signature. A parsed reply goes to onResponseStatus along
 * with the product id. A failed call or unreadable reply goes to onResponseFail and a
 * ConnectionProblemEvent. Both paths end by destroying the component.
 */
using UnityEngine;
using System;
using Amf;

public class VerifyProductRemote : BaseBehaviour {

	[HideInInspector] 
	public string produtId;
	[HideInInspector] 
	public string receiptData;
	[HideInInspector] 
	public string signature;
	
	[HideInInspector] 
	public string orderId;
	[HideInInspector] 
	public string purchaseToken;
	public Action<VerifyProductRemote, int, string> onResponseStatus;
	public Action<VerifyProductRemote> onResponseFail;
	
	private RemoteManager _remoteManager;
	private PersistentData _deviceData;
	/// <summary>
	/// Copied from produtId when the request is sent, so the callback reports the product that was
	/// verified even if produtId changes later.
	/// </summary>
	private string _productIdToValidate;
	
	protected override void Init()
	{
		_remoteManager = _mainObject.GetComponent<RemoteManager>();
		_deviceData = _mainObject.GetComponent<PersistentData>();
	}
	
	protected override void Clean()
	{
		onResponseStatus = null;
		_remoteManager = null;
		_deviceData = null;
		_productIdToValidate = null;
	}
	
	public void Execute ()
	{
		object socialIdObject = _deviceData.GetProperty("facebook_id");
		object socialPass = _deviceData.GetProperty("facebook_pass");
		
		object merge = _deviceData.GetProperty("merge");
		object mobileId = _deviceData.GetProperty("mobile_id");
		object mobilePass = _deviceData.GetProperty("mobile_pass");

		_productIdToValidate = produtId;
		Amf3Array remoteArgs = new Amf3Array();
		Amf3Object amfObj = new Amf3Object();
		remoteArgs.DenseArray.Add(amfObj);
		
		// The user is sent as facebook only when an id is saved and merge is stored as true; merge
		// must be a boxed bool or the cast throws. Otherwise, the type is "mobile" and the id is
		// "0".
		if (socialIdObject != null && merge != null && (bool)merge){
			amfObj["userType"] = "facebook";
			amfObj["userFbId"] = socialIdObject.ToString();
		}
		else{
			amfObj["userType"] = "mobile";
			amfObj["userFbId"] = "0";
		}
		amfObj["receiptData"] = receiptData;
		amfObj["signature"] = signature;
		
		AMFRequest request = new AMFRequest("MobileService", "verifyAndroidReceipt", remoteArgs);
		request.successHandler += onRemoteSuccess;
		request.failHandler += onRemoteFail;
		_remoteManager.Call(request);
	}
	
	private void setAMFHeader(string id, string pass)
	{
		// Builds an object with fbId and password and registers it through
		// AMFRequest.addGlobalHeader under the name "data".
		Amf3Object data = new Amf3Object();
		data["fbId"] = id;
		data["password"] = pass;
		AMFRequest.addGlobalHeader("data", false, data);
	}
	
	private void onRemoteSuccess(object data)
	{	
		// Reported only when parsing reaches the end of the try; the catch path never reports it.
		int resultStatus = 0;

		try
		{
			// These checks only log. A null data or status still throws, on the .body access or
			// the int unbox, and the catch turns that into a failure report.
			if (data == null)
				Debug.LogError("data is null");
			
			object content = ((AMFResponse)data).body.Content;
			if (content == null)       
				Debug.LogError("response is null");
			
			object status = Resolver.Resolve(content , "status");
			if (status == null)       
				Debug.LogError("status object is null");

			// A status that is not a boxed int throws InvalidCastException here and also lands in
			// the catch.
			resultStatus = (int)status;
			
			Debug.Log("PAYMENTS - Verify good, status: " + resultStatus);
		}
		catch (Exception e)      // catch any NRE or other exception and send it to onFail
		{
			Debug.LogError("Parsing server response fail with exception: " + e);
			// onRemoteFail already destroys the component, so the return skips both the status
			// callback and a second Destroy.
			onRemoteFail("Can't parse server response.");
			return;
		}
		
		if (onResponseStatus != null)
			onResponseStatus(this, resultStatus, _productIdToValidate);
		
		Destroy(this);
	}
	
	
	private void onRemoteFail(object data)
	{
		Debug.Log("PAYMENTS - Verify fail");
		if(onResponseFail != null)
			onResponseFail(this);
		
		if(Singleton<EventManager>.Instance != null)
			Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
		
		Destroy(this);
	}
}
