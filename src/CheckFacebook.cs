/*
 * Checks at startup whether the stored Facebook login still matches a live session, and repairs it
 * if not. With a valid session it fetches the user's profile. If the merge flag is set and the
 * stored id equals the profile id, it points RemoteManager at the Facebook API and installs the
 * stored credentials as the global AMF header; otherwise it runs MergeUserRemote. With no session
 * it queues the Facebook connection popup, which is forced when a Facebook id or merge flag was
 * stored. Every path ends in clean, which raises an event and removes the component.
 */
using UnityEngine;
using Amf;
using Prime31;

public class CheckFacebook : BaseBehaviour, ITask
{
    private PersistentData _deviceData;

    private RemoteManager _remoteManager;

    private PopupManager _popupManager;

    #region ITask

    public event OnTaskDelegate complete;

    public event OnTaskDelegate fail;

    #endregion ITask

    protected override void Init()
    {
        _deviceData = ((BubbleAgeManager)_mainController).dataSaver;
        _remoteManager = _mainObject.GetComponent<RemoteManager>();
        _popupManager = _mainObject.GetComponent<PopupManager>();
    }

    protected override void Clean()
    {
        _deviceData = null;
        _remoteManager = null;
        _popupManager = null;
    }

    public void Execute()
    {
        object facebookId = _deviceData.GetProperty("facebook_id");
        object facebookPassword = _deviceData.GetProperty("facebook_pass");
        // A missing merge entry is treated as false when it is passed on below.
        object merge = _deviceData.GetProperty("merge");

        if (FacebookAndroid.isSessionValid())
        {
            Debug.Log("DEBUG - Facebook session valid updating");
            updateFacebook(facebookId, facebookPassword, merge == null ? false : (bool)merge);
        }
        else
        {
            // Either stored value shows that Facebook was linked before, so the popup is forced
            // (data true) rather than optional.
            if (merge != null || facebookId != null)
            {
                Debug.Log("DEBUG - Facebook session invalid, but user is/was during facebook session");
                addFacebookPopup(true);
                clean();
            }
            else
            {
                Debug.Log("DEBUG - Facebook session invalid");
                addFacebookPopup(false);
                clean();
            }
        }
    }

    private void updateFacebook(object facebookId, object facebookPassword, bool merge)
    {
        // Completion is asynchronous: the task finishes only inside this callback or in one of the
        // merge handlers.
        Facebook.instance.getMe((error, result) =>
        {
            if (error != null)
            {
                // A request error completes the task without a logout or a popup.
                Debug.Log("CheckFacebook:: Request for user's data is failed! - error: " + error);
                clean();
                return;
            }

            if (result == null)
            {
                Debug.Log("CheckFacebook:: 'me' Graph Request failed: result=" + result);
                FacebookAndroid.logout();
                addFacebookPopup(true);
                clean();
            }
            else
            {
                Debug.Log("CheckFacebook:: 'me' Graph Request result=" + result);

                FacebookMeResult fbMeResult = Json.decodeObject<FacebookMeResult>(result);
                string fbId = fbMeResult.id;

                // For example, merge true, a stored id "42" with a password, and profile id "42"
                // keep the stored login. A different profile id, a missing password or merge false
                // leads to a fresh merge instead.
                if (merge && facebookId != null && facebookPassword != null && facebookId.ToString() == fbId)
                {
                    Debug.Log("CheckFacebook: Merge was complete, facebook session valid");
                    // The URL is switched before the header is set, so later calls go to the
                    // Facebook API carrying these credentials.
                    _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("FACEBOOK_API_URL");
                    setAMFHeader(facebookId.ToString(), facebookPassword.ToString());
                    clean();
                }
                else
                {
                    Debug.Log("CheckFacebook: Merging once more");
                    // The merge component's events decide how this task ends, and a failure logs
                    // out and forces the popup.
                    MergeUserRemote mergeUserRemote = _mainObject.AddComponent<MergeUserRemote>();
                    mergeUserRemote.fbResponseData = fbMeResult;
                    mergeUserRemote.complete += mergeConclusionSuccess;
                    mergeUserRemote.fail += mergeConclusionFail;
                    mergeUserRemote.Execute();
                }
            }
        });
    }

    private void mergeConclusionSuccess()
    {
        clean();
    }

    private void mergeConclusionFail()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Merge conclusion fail. Loging out from FB.");
        }
        FacebookAndroid.logout();
        addFacebookPopup(true);
        clean();
    }

    private void setAMFHeader(string id, string pass)
    {
        Amf3Object credentials = new Amf3Object();
        credentials["fbId"] = id;
        credentials["password"] = pass;

        // Registered under the key "data", the same key CheckUserRemote uses for its credentials.
        AMFRequest.addGlobalHeader("data", false, credentials);
    }

    private void addFacebookPopup(bool force)
    {

        GameObject popup = _popupManager.CreatePopup("Facebook_Connection_popup");

        PopupData data = popup.AddComponent<PopupData>();
        // The force flag travels to the popup as its PopupData payload.
        data.data = force;

        _popupManager.AddPopup(popup, -100);
    }

    private void clean(bool success = true)
    {
        if (success)
        {
            // complete and fail are raised without a null check, so a subscriber must be attached
            // before Execute. Every call in this class uses the default argument, so each one
            // raises complete.
            complete(this);
        }
        else
        {
            fail(this);
        }

        Destroy(this);
    }



}
