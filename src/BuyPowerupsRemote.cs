/*
 * Sends a powerup purchase to the server and reports the result through the ITask complete and
 * fail events. Execute shows the backend delay popup, wraps powerupToSend as the single parameter
 * of StoreService.purchaseItems and calls it through RemoteManager. Neither handler removes the
 * component, so the same instance can be executed again.
 */
using UnityEngine;
using Amf;

public class BuyPowerupsRemote : BaseBehaviour, ITask 
{
    private RemoteManager _remoteManager;
	private GamePlayUserData _userData;

    [HideInInspector]
    public Amf3Array powerupToSend;

    [HideInInspector]
    public int cost;

    #region ITask

    public event OnTaskDelegate complete;

    public event OnTaskDelegate fail;

    #endregion ITask

    protected override void Init()
    {
        _remoteManager = _mainObject.GetComponent<RemoteManager>();
        // GameObject.Find returns null when no object has this name, and Execute depends on this
        // lookup succeeding.
        _userData = GameObject.Find("-MainComponents").GetComponent<GamePlayUserData>();
    }

    protected override void Clean()
    {
        _remoteManager = null;
    }

    public void Execute()
    {
        _userData.showBackendDelayPopup();
		Amf3Array serviceParams = new Amf3Array();
		// The whole Amf3Array is added as one element, so the server receives an array nested
		// inside the parameter list.
		serviceParams.DenseArray.Add(powerupToSend);		
		 
		
		AMFRequest request = new AMFRequest("StoreService", "purchaseItems", serviceParams);
		request.successHandler += onRemoteSuccess;
		request.failHandler += onRemoteFail;
		
		_remoteManager.Call(request);       

    }

    // The component stays: its booster button's SimplePurchasableManager uses it for every purchase.
    private void onRemoteSuccess(object data)
    {     
        if (complete != null)
        {
            complete(this);
        }
    }
  
    private void onRemoteFail(object data)
    {
        if (fail != null)
        {
            fail(this);
        }
    }

}
