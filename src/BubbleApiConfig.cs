/*
 * Resolves an API setting by key. A value in the assigned Data table wins, then
 * BubbleConsts.API_CONFIG_DEFAULTS, and otherwise an empty string.
 */
using UnityEngine;
using System.Collections;

public class BubbleApiConfig
{
    private Hashtable _data;

    public BubbleApiConfig() {
        _data = new Hashtable();
    }

    public Hashtable Data { set { _data = value; } }

    public string GetConfigValue(string key) {

        string result = string.Empty;

        // The result has every "http:" rewritten to "https:", so a value starting "http:" comes
        // back starting "https:". Values already using https contain no "http:" and pass through
        // unchanged.
        if (_data.ContainsKey(key))
            result = (string)_data[key];
        else if (BubbleConsts.API_CONFIG_DEFAULTS.ContainsKey(key))
            result = BubbleConsts.API_CONFIG_DEFAULTS[key];

        //force https
        result = result.Replace(@"http:", @"https:");
        return result;
    }
}
