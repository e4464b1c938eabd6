/*
 * Deletes one Facebook app request through a Graph DELETE call when a session is valid; otherwise
 * it only logs an error.
 */
using UnityEngine;
using Prime31;

public class FacebookDeleteRequest : MonoBehaviour 
{
    public string requestId;

    public string reciverId;

    public void Send()
    {

        Debug.Log("Sending FacebookDeleteRequest. RequestId='" + requestId + "' reciverId='" + reciverId + "'.");

        if (FacebookAndroid.isSessionValid())
        {
            
            // An id that already contains an underscore is used whole. Otherwise the receiver id
            // is appended, so "123" with receiver "456" becomes "123_456".
            if (requestId.IndexOf("_") >= 0)
            {
                Facebook.instance.graphRequest(requestId, HTTPVerb.DELETE, OnComplete);
            }
            else
            {
                Facebook.instance.graphRequest(requestId + "_" + reciverId, HTTPVerb.DELETE, OnComplete);
            }
        }
        else 
        {
            Debug.LogError("Facebook session is invalid.");
        }
    }

    /// <summary>
    /// Only logs the reply; the component is not removed here.
    /// </summary>
    private void OnComplete(string text, object obj)
    {
       Debug.Log("Facebook delete request complete with text='" + text + "'");
    }

}
