/*
 * Asks the server to claim one area and reports the boolean result to onComplete. Execute sends
 * areaId to StoreService.claimArea. Success passes the server's boolean, while failure passes
 * false without a connection event, so callers cannot tell a refusal from a network failure.
 * Either path removes the component.
 */
using UnityEngine;
using Amf;

public class ClaimAreaRemote : BaseBehaviour {

    private RemoteManager _remoteManager;

    [HideInInspector]
    public int areaId;

    public System.Action<bool> onComplete;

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
        Amf3Array serviceParams = new Amf3Array();
        serviceParams.DenseArray.Add(areaId);

        AMFRequest request = new AMFRequest("StoreService", "claimArea", serviceParams);
        request.successHandler += new OnResponseDelegate(onRemoteResponse);
        request.failHandler += new OnResponseDelegate(onRemoteFail);
        _remoteManager.Call(request);
    }

    private void onRemoteResponse(object data)
    {
        AMFResponse result = data as AMFResponse;
        Amf3Wrapper serviceResponse = (Amf3Wrapper)result.body.Content;
        
        // Throws unless the body is an Amf3Wrapper wrapping a bool.
        bool response = ((bool)serviceResponse.Content);

        if (onComplete != null)
        {
            onComplete(response);
        }

        Destroy(this);
    }

    private void onRemoteFail(object data)
    {
        if (onComplete != null)
        {
            onComplete(false);
        }

        Destroy(this);
    }
}
