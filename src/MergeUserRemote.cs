/*
 * Links the device's mobile account to the player's Facebook profile on the server. Execute
 * fetches the Facebook friend ids, and createFacebookUser sends them with profile fields to
 * UserService.fbMerge, signed with the stored mobile id and password against the mobile API url. A
 * reply with redirect 1 stores the new Facebook credentials, points RemoteManager at the Facebook
 * API url with a header for those credentials, and calls complete. Any other outcome calls fail.
 * fbResponseData must be set before Execute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Amf;

public class MergeUserRemote : BaseBehaviour
{
	
	private RemoteManager 	_remoteManager;
    private PersistentData 	_deviceData;

    public FacebookMeResult fbResponseData;
	
    [HideInInspector]
    public Action complete;
    [HideInInspector]
    public Action fail;
	
    protected override void Init()
    {
        _remoteManager = _mainObject.GetComponent<RemoteManager>();
        _deviceData = _mainObject.GetComponent<PersistentData>();

        // Each outcome logs through these handlers; extra listeners are added to the same
        // delegates.
        complete += mergeComplete;
        fail += mergeFail;
    }
    protected override void Clean()
    {
    	_remoteManager = null;
        _deviceData = null;
        fbResponseData = null;

        complete = null;
        fail = null;
    }
	
    public void Execute()
    {
        if (fbResponseData != null)
        {
            Facebook.instance.graphRequest("me/friends?fields=id", delegate(string error, object obj)
            {
                string friends = string.Empty;
                // A failed friends request still continues, with an empty friends string.
                if (error != null)
                {
                    Debug.Log ("me/friends Error: "+ error);
                }
                else
                {
                    Dictionary<string, object> responseObject = obj as Dictionary<string, object>;
                    if (responseObject != null)
                    {
                        JsonArray friendsList = responseObject["data"] as JsonArray;
                        if(friendsList != null)
                        {
                            JsonObject friend;
                            for (int i=0; i<friendsList.Count; i++)
                            {
                                friend = friendsList[i] as JsonObject;
                                if(friend != null)
                                {
                                    // Ids are joined with commas, so '1' and '2' give '1,2'.
                                    // Entries that are not JsonObjects are skipped.
                                    if(friends != string.Empty)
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
                    
                    Debug.Log ("--> MergeUserRemote::OnGetFriendsComplete: Result= " + friends);
                }
                
                createFacebookUser(friends);
            });
        }
        else
        {
            fail();
        }
    }
	
    private void createFacebookUser(string friends)
    {
        if (fbResponseData != null)
        {
            Amf3Array body = new Amf3Array();
            Amf3Object userData = new Amf3Object();
            userData["userFbId"] = fbResponseData.id;
            userData["name"] = fbResponseData.name;
            // Missing optional profile fields are sent as 'unknown'.
            userData["username"] = (string.IsNullOrEmpty(fbResponseData.username))? "unknown" : fbResponseData.username;
            userData["mail"] = (string.IsNullOrEmpty(fbResponseData.email))? "unknown" : fbResponseData.email;
            userData["sex"] = (string.IsNullOrEmpty(fbResponseData.gender))? "unknown" : fbResponseData.gender;
            userData["friends"] = friends;
            body.DenseArray.Add(userData);

            object id =  _deviceData.GetProperty("mobile_id");
            object pass = _deviceData.GetProperty("mobile_pass");

            // Both stored mobile credentials are needed to authenticate the merge. Without them
            // the merge fails without a server call.
            if(id != null && pass != null)
            {        
                _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("MOBILE_API_URL");
                // The credentials are set as a global AMF header, so requests after this one carry
                // them too.
                setAMFHeader(id.ToString(), pass.ToString());

                AMFRequest request = new AMFRequest("UserService", "fbMerge", body);
                request.successHandler += onRemoteResponse;
                request.failHandler += onRemoteFail;
                _remoteManager.Call(request);
            }
            else
            {
                Debug.Log("MergeUserRemote:: Data corruption - User cheats");
                fail();
            }
        }
        else
        {
            fail();
        }

    }
    
    private void mergeComplete()
    {
        Debug.Log("Merge Completed");
    }
	
    private void mergeFail()
    {
        Debug.Log("Merge fail");
    }
	
    // events
    private void onRemoteResponse(object data)
    {
        try {
            object content = ((AMFResponse)data).body.Content;        

            // handling response
            int redirect = (int)Resolver.Resolve(content, "redirect");
            if (redirect == 1)
            {
                string new_id = Resolver.Resolve(content, "userId").ToString();
                // The new password is computed from the new user id plus a fixed suffix, so it can
                // be derived again from the id alone.
                string new_pass = (new_id + "YOUR_PASSWORD_SALT").toMD5();

                _deviceData.SaveProperty("facebook_id", new_id, true);
                _deviceData.SaveProperty("facebook_pass", new_pass, true);
                _deviceData.SaveProperty("merge", true, true);

                _remoteManager.url = ((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("FACEBOOK_API_URL");
                // Later calls go to the Facebook API with the new credentials under the same
                // header name.
                setAMFHeader(new_id, new_pass);
				
                complete();
            }
            else
            {
                Debug.Log("Merge not succeed");
                fail();
            }
            
            // Destroy runs both on success and when the merge is refused; the catch path destroys
            // through onRemoteFail.
            Destroy(this);
		}
		catch (Exception) 
		{
			onRemoteFail("Can't parser server response.");
		}
    }
    private void onRemoteFail(object data)
    {
		// data is cast to string, so the failure payload must be a string or null.
		Singleton<EventManager>.Instance.DispatchEvent(new ConnectionProblemEvent((string)data));
        fail();
        Destroy(this);
    }

    private void setAMFHeader(string id, string pass)
    {
        Amf3Object client = new Amf3Object();
        client["fbId"] = id;
        client["password"] = pass;
        AMFRequest.addGlobalHeader("data", false, client);
    }

}
