using System;
using System.Collections;
using System.Collections.Generic;
using Amf;
using UnityEngine;

// Posts each AMF request to the gateway at url and hands the reply to the request's success or fail
// handler. Each call runs in its own coroutine and is matched to its reply by its response number.
public class RemoteManager : MonoBehaviour {
	
	public string url;
	
	// Filled in a field initialiser: BubbleAgeManager adds headers before this component's Awake.
	private Dictionary<string, string> _headers = new Dictionary<string, string>();
	private int _calls = 0;
	
	public void AddHeader(string name, string value)
	{
		_headers[name] = value;
	}
	
	public void Call(AMFRequest request)
	{
		_calls++;
		StartCoroutine(send(request, "/" + _calls));
	}
	
	private IEnumerator send(AMFRequest request, string responseUri)
	{
		WWW www = new WWW(url, request.CreateMessage(responseUri).ToBytes(), _headers);
		yield return www;
		AMFBody body = null;
		if(www.error == null){
			try {
				body = AMFMessage.FromBytes(www.bytes).Bodies[0];
			} catch(Exception e) {
				Debug.LogWarning("Undecodable AMF reply: " + e.Message);
			}
		}
		if(body != null && body.Target == responseUri + "/onResult"){
			request.DispatchSuccess(new AMFResponse(body));
		}else{
			request.DispatchFail(www.error != null ? www.error : body == null ? "Undecodable AMF reply" : faultMessage(body.Content));
		}
	}
	
	// An onStatus body carries a string or an object with a message.
	private string faultMessage(object content)
	{
		object inner = content is Amf3Wrapper ? ((Amf3Wrapper)content).Content : content;
		object message = inner as string ?? Resolver.Resolve(inner, "message");
		return message != null ? message.ToString() : "Remote call failed";
	}
}
