/*
 * Lets the player choose between a Facebook account and a local mobile account, and reports the
 * outcome through three callbacks. invokeStart fires when either choice begins, invokeCancel when
 * a Facebook attempt fails or is abandoned, and invokeCreation receives the Facebook profile or
 * null. A Facebook attempt sets _isConnecting and subscribes to both FacebookManager events. Each
 * exit path clears the flag and removes both handlers.
 */
using System;
using UnityEngine;

using Prime31;

public class UserTypeChoose : BaseBehaviour
{
    public Action invokeStart;
    public Action invokeCancel;
    public Action<FacebookMeResult> invokeCreation;

    private PersistentData _deviceData;
    private bool _isConnecting = false;
	
    protected override void Init()
    {
        _deviceData = _mainObject.GetComponent<PersistentData>();
    }

    protected override void Clean()
    {
        _deviceData = null;

        invokeStart = null;
        invokeCancel = null;
        invokeCreation = null;
    }

	private void Start () 
    {
        Button facebookButton = gameObject.transform.FindChild("facebookBtn").GetComponent<Button>();
        Button mobileButton = gameObject.transform.FindChild("mobileBtn").GetComponent<Button>();
        facebookButton.onTapEnd += facebookConnect;
        mobileButton.onTapEnd += mobileCreate;
	}

    /// <summary>
    /// Returning from the login screen with no callback counts as cancelled: 0.25 s after resume,
    /// checkConnectStatus cancels if no success or failure has cleared _isConnecting by then.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(!pause && _isConnecting)
        {
            Invoke("checkConnectStatus", 0.25f);
        }
    }

    private void checkConnectStatus()
    {
        if(_isConnecting)
        {
            FacebookManager.sessionOpenedEvent -= loginSuccess;
            FacebookManager.loginFailedEvent -= loginFail;
            _isConnecting = false;

            if(invokeCancel != null) invokeCancel();
        }
    }
	
    private void facebookConnect(GameObject button)
    {
        Debug.Log("DEBUG - Connect to facebook");
        _isConnecting = true;

        if(invokeStart != null) invokeStart();

        string[] permissions = { "public_profile", "email", "user_friends" };
        FacebookAndroid.loginWithReadPermissions(permissions);
        FacebookManager.sessionOpenedEvent += loginSuccess;
        FacebookManager.loginFailedEvent += loginFail;
    }

    private void mobileCreate(GameObject button)
    {
        Debug.Log("DEBUG - Play as mobile user");
        if (invokeStart != null) invokeStart();
        // invokeCreation is called without a null check here and in loginSuccess, so it must be
        // assigned before either button is tapped.
        invokeCreation(null);
    }

    private void loginSuccess()
    {
        Debug.Log("DEBUG - Login Succedd - still here");
        _isConnecting = false;
        FacebookManager.sessionOpenedEvent -= loginSuccess;
        FacebookManager.loginFailedEvent -= loginFail;
        // "merge" stays false unless the profile request returns data; it is then saved as true
        // after invokeCreation runs.
        _deviceData.SaveProperty("merge", false, true);

        Facebook.instance.getMe((error, result) =>
        {
            if(error != null) Debug.Log("UserTypeChoose:: Request for user's data is failed! - error: " + error);

            // A null result, with or without an error, logs out of Facebook and continues as a
            // mobile account by passing null.
            if (result == null) 
            {
                if(Debug.isDebugBuild)
                {
                    Debug.Log("UserTypeChoose:: 'me' Graph Request failed: result=" + result);
                }
                FacebookAndroid.logout();
                invokeCreation(null);
            }
            else 
            {
                Debug.Log("FacebookConnectionPopup:: 'me' Graph Request result=" + result);
                invokeCreation(Json.decodeObject<FacebookMeResult>(result));
                _deviceData.SaveProperty("merge", true, true);
            }
        });
    }

    private void loginFail(P31Error error)
    {
        Debug.Log("DEBUG - fb login fail: " + error.message + ". Loging out from FB.");
        _isConnecting = false;

        FacebookAndroid.logout();

        FacebookManager.sessionOpenedEvent -= loginSuccess;
        FacebookManager.loginFailedEvent -= loginFail;

        if(invokeCancel != null) invokeCancel();
    }
}
