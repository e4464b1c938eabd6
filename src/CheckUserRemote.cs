/*
 * Establishes the player's server identity at startup and installs it as the global AMF credential
 * header. Execute reads stored ids from device data and takes one of three paths. On a first
 * install with a loader screen, it shows the user-type chooser and waits for its events. With
 * mobile credentials missing, it creates a mobile user at once. Otherwise it sets the API URL and
 * header from the stored Facebook or mobile credentials and completes. New users are created
 * through MobileService, and the response handlers derive a password from the returned userId,
 * save both and switch the header. Any remote or parse failure raises a connection problem event
 * and fail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amf;
using Prime31;

public class CheckUserRemote : BaseBehaviour, ITask
{
    /// <summary>
    /// Appended to an id before toMD5 to form every password this class sends or stores.
    /// </summary>
    private const string PASSWORD_SALT = "PASSWORD_SALT_PLACEHOLDER";

    private RemoteManager _remoteManager;

    private PopupManager _popupManager;

    /// <summary>
    /// The loading screen object; when it is found, its userType and loadingText children are
    /// toggled.
    /// </summary>
    private GameObject _GOLoader;

    private PersistentData _deviceData;

    #region ITask

    public event OnTaskDelegate complete;

    public event OnTaskDelegate fail;

    #endregion ITask

    protected override void Init()
    {
        _remoteManager = _mainObject.GetComponent<RemoteManager>();
        _popupManager = _mainObject.GetComponent<PopupManager>();
        _deviceData = ((BubbleAgeManager)_mainController).dataSaver;
    }

    protected override void Clean()
    {
        _remoteManager = null;
        _popupManager = null;
        _deviceData = null;
        _GOLoader = null;
    }

    public void Execute()
    {
        object installed = _deviceData.GetProperty("installed");
        object mobile_id = _deviceData.GetProperty("mobile_id");
        object mobile_pass = _deviceData.GetProperty("mobile_pass");


        object facebook_id = _deviceData.GetProperty("facebook_id");
        object facebook_pass = _deviceData.GetProperty("facebook_pass");


        LogDebugData();

        _GOLoader = GameObject.Find("Loader");

        // Default URL, which the branches below may replace.
        _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("MOBILE_API_URL");
        // A first install requires all four conditions: a loader in the scene, no installed
        // marker, no live Facebook session and no stored Facebook id. The task then stays open
        // until the chooser fires invokeCreation.
        if (_GOLoader != null && installed == null && !FacebookAndroid.isSessionValid() && facebook_id == null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("DEBUG - First install");
            }

            //First start
            GameObject GOFBConnectionPopup = _GOLoader.transform.FindChild("userType").gameObject;
            _GOLoader.transform.FindChild("loadingText").gameObject.SetActive(false);
            GOFBConnectionPopup.SetActive(true);

            UserTypeChoose userType = GOFBConnectionPopup.GetComponent<UserTypeChoose>();
            userType.invokeStart += userTypeStart;
            userType.invokeCancel += userTypeCancel;
            userType.invokeCreation += userTypeChoose;
        }
        else if (mobile_id == null || mobile_pass == null)
        {
            // Reached when install was marked, or a session or Facebook id exists, but mobile
            // credentials are absent; a fresh mobile user is created.
            Debug.LogError("Sth goes wrong during first installation");
            createMobileUser();
        }
        else
        {
            // Facebook credentials take priority, and facebook_pass is used as stored, so it must
            // be present alongside the id.
            if (facebook_id != null)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("DEBUG - User already installed as facebook user");
                }
                _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("FACEBOOK_API_URL");
                setAMFHeader(facebook_id.ToString(), facebook_pass.ToString());          
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("DEBUG  - User already installed as mobile user");
                }
                _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("MOBILE_API_URL");
                setAMFHeader(mobile_id.ToString(), mobile_pass.ToString());
            }

            // Only this branch completes synchronously; the other paths complete in the remote
            // response handlers.
            complete(this);
            Destroy(this);
        }
    }

    /// <summary>
    /// Hides the chooser and shows the loading text; userTypeCancel does the reverse.
    /// </summary>
    private void userTypeStart()
    {
        if (_GOLoader != null)
        {
            _GOLoader.transform.FindChild("loadingText").gameObject.SetActive(true);
            _GOLoader.transform.FindChild("userType").gameObject.SetActive(false);
        }
    }

    private void userTypeCancel()
    {
        if (_GOLoader != null)
        {
            _GOLoader.transform.FindChild("loadingText").gameObject.SetActive(false);
            _GOLoader.transform.FindChild("userType").gameObject.SetActive(true);
        }
    }

    private void userTypeChoose(FacebookMeResult data)
    {
        // A null profile means a device-only account was chosen.
        if (data != null)
        {
            Facebook.instance.graphRequest("me/friends?fields=id", (error, obj) =>
            {

                // Stays empty when the friends request fails, and the Facebook user is still
                // created.
                string friends = string.Empty;

                if (error != null)
                {
                    Debug.Log("me/friends Error: " + error);
                }
                else
                {
                    Dictionary<string, object> result = obj as Dictionary<string, object>;
                    if (result != null)
                    {
                        JsonArray array = result["data"] as JsonArray;
                        if (array != null)
                        {
                            for (int i = 0; i < array.Count; i++)
                            {
                                JsonObject friend = array[i] as JsonObject;
                                if (friend != null)
                                {
                                    // Builds a comma-separated list, so ids 1, 2 and 3 become
                                    // "1,2,3".
                                    if (friends != string.Empty)
                                    {
                                        friends = friends + "," + friend["id"].ToString();
                                    }
                                    else
                                    {
                                        friends = friend["id"].ToString();
                                    }
                                }
                            }
                        }
                    }

                    Debug.Log("--> CheckUserRemote::userTypeChoose: friends= " + friends);
                }

                createFacebookUser(data, friends);
            });
        }
        else
        {
            createMobileUser();
        }
    }

    private void createMobileUser()
    {

        Amf3Object credentials = new Amf3Object();
        Amf3Array serviceParams = new Amf3Array();
        Amf3Object userData = new Amf3Object();

        // The device identifier serves as both the login id and the alfanumericCode sent to
        // createUser.
        credentials["fbId"] = DeviceUniqueIdentifier;
        credentials["password"] = (DeviceUniqueIdentifier + PASSWORD_SALT).toMD5();
        credentials["create"] = 1;


        userData["alfanumericCode"] = DeviceUniqueIdentifier;

        serviceParams.DenseArray.Add(userData);

        // The header is set before the request is built, so createUser carries these creation
        // credentials.
        AMFRequest.addGlobalHeader("data", false, credentials);
        AMFRequest request = new AMFRequest("MobileService", "createUser", serviceParams);
        request.successHandler += new OnResponseDelegate(onRemoteMobileResponse);
        request.failHandler += new OnResponseDelegate(onRemoteFail);
        _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("MOBILE_API_URL");
        _remoteManager.Call(request);
    }

    private void createFacebookUser(FacebookMeResult data, string friends)
    {
        Amf3Object credentials = new Amf3Object();
        Amf3Array serviceParams = new Amf3Array();
        Amf3Object userData = new Amf3Object();

        credentials["fbId"] = data.id;
        credentials["password"] = (data.id + PASSWORD_SALT).toMD5();
        credentials["create"] = 1;

        userData["facebookId"] = data.id;
        userData["name"] = data.name;
        // Empty or null profile fields are sent as "unknown", while name is sent as is.
        userData["username"] = String.IsNullOrEmpty(data.username) ? "unknown" : data.username;
        userData["mail"] = String.IsNullOrEmpty(data.email) ? "unknown" : data.email;
        userData["sex"] = String.IsNullOrEmpty(data.gender) ? "unknown" : data.gender;
        userData["friends"] = friends;

        serviceParams.DenseArray.Add(userData);

        AMFRequest.addGlobalHeader("data", false, credentials);
        AMFRequest request = new AMFRequest("MobileService", "createFbUser", serviceParams);
        request.successHandler += new OnResponseDelegate(onRemoteFacebookResponse);
        request.failHandler += new OnResponseDelegate(onRemoteFail);
        _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("FACEBOOK_API_URL");
        _remoteManager.Call(request);
    }

    private void onRemoteMobileResponse(object data)
    {
        try
        {
            object serviceResponse = ((AMFResponse)data).body.Content;
            string id = Resolver.Resolve(serviceResponse, "userId").ToString();
            // The password comes from the server's userId, not the device id used at creation, so
            // the header set here differs from the creation header.
            string pass = (id + PASSWORD_SALT).toMD5();
            _deviceData.SaveProperty("mobile_id", id, false);
            _deviceData.SaveProperty("mobile_pass", pass, false);
            _deviceData.SaveProperty("installed", true, false);
            LogDebugData();
            setAMFHeader(id, pass);
        }
        catch (Exception)
        {
            // Any failure reading userId or saving falls through to onRemoteFail, and return keeps
            // complete from firing after fail.
            onRemoteFail("Can't parse server response.");
            return;
        }

        complete(this);
        Destroy(this);
    }

    private void onRemoteFacebookResponse(object data)
    {
        try
        {
            object serviceResponse = ((AMFResponse)data).body.Content;
            string id = Resolver.Resolve(serviceResponse, "userId").ToString();
            string pass = (id + PASSWORD_SALT).toMD5();
            // The same id and password are stored under both the mobile and Facebook keys, so the
            // next Execute takes the Facebook branch.
            _deviceData.SaveProperty("mobile_id", id, false);
            _deviceData.SaveProperty("mobile_pass", pass, false);
            _deviceData.SaveProperty("facebook_id", id, false);
            _deviceData.SaveProperty("facebook_pass", pass, false);
            _deviceData.SaveProperty("installed", true, false);
            LogDebugData();
            setAMFHeader(id, pass);
        }
        catch (Exception)
        {
            onRemoteFail("Can't parse server response.");
            return;
        }


        complete(this);
        Destroy(this);
    }

    private void onRemoteFail(object data)
    {
        // The cast requires data to be a string or null; the parse paths above pass a message
        // string.
        Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));

        fail(this);
        Destroy(this);
    }

    private void setAMFHeader(string id, string pass)
    {
        Amf3Object credentials = new Amf3Object();
        credentials["fbId"] = id;
        credentials["password"] = pass;

        AMFRequest.addGlobalHeader("data", false, credentials);
    }

    private string DeviceUniqueIdentifier
    {
        // Unity's per-device identifier, read fresh on every access.
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    private void LogDebugData()
    {
        // Logs only in debug builds, and handles device data having already been cleared by Clean.
        if (Debug.isDebugBuild)
        {
            object mid = _deviceData != null ? _deviceData.GetProperty("mobile_id") : null;
            Debug.Log("Unique device: '" + DeviceUniqueIdentifier + "'");
            Debug.Log("Mobile ID: '" + (mid != null ? mid.ToString() : "(null)") + "'");
        }
    }
}
