/*
 * Opens the Facebook "apprequests" dialog with options built from the public fields, or logs an
 * error when no session is valid. prepareOptions always adds message and title, falling back to a
 * fixed title when title is empty. It adds recipients, exclusions and extra data only when they
 * are present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FacebookSendRequest : MonoBehaviour {

    [HideInInspector]
    public string title = string.Empty;

    [HideInInspector]
    public string message = string.Empty;

    public Hashtable data;

    public List<string> to;

    public List<string> excluded;

    public void Send()
    {

        if (FacebookAndroid.isSessionValid())
        {
            FacebookAndroid.showDialog("apprequests", this.prepareOptions());
        }
        else
        {
            Debug.LogError("Facebook session invalid could not send it.");
        }
    }

    private Dictionary<string, string> prepareOptions()
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        options.Add("message", this.message);
        if (this.title != string.Empty)
        {
            options.Add("title", this.title);
        }
        else 
        {
            options.Add("title", "Bubble Land");
        }

        if ( this.to != null && this.to.Count > 0)
        {
            // Recipient ids are comma-joined, so ["1","2"] becomes "1,2".
            options.Add("to", string.Join(",", this.to.ToArray()));        
        }

        if (this.excluded != null && this.excluded.Count > 0)
        {
            options.Add("exclude_ids", string.Join(",", this.excluded.ToArray()));
        }

        if (this.data != null)
        {
            // The Hashtable is serialized to a JSON string with toJson.
            options.Add("data", this.data.toJson());
        }

        return options;
    }


}
