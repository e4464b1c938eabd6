// Test hooks of the Facebook stand-in (FacebookAndroid, FacebookManager, Prime31.Facebook): no real plug-in has these.
// Only a test's own call makes an account available or opens a session.
using System.Collections.Generic;
using Prime31;

public static class FacebookStandIn
{
    public static bool AccountAvailable { get; private set; } // a login would succeed
    public static bool SessionOpen { get; internal set; }     // what isSessionValid() answers
    public static string AccessToken { get; private set; }
    public static FacebookMeResult Me { get; private set; }
    public static Dictionary<string, object> Graph { get; private set; } // graph path -> result
    public static string[] LastPermissions;               // last loginWithReadPermissions
    public static List<string> Deleted = new List<string>(); // paths of graph DELETE requests
    public static string LastDialogType;
    public static Dictionary<string, string> LastDialogOptions;
    public static int DialogsShown;

    // Makes an account available and opens its session at once (isSessionValid() is true).
    // graph maps a graph path to its result: JSON text, or dictionaries/lists (handed over as JsonObject/JsonArray).
    public static void OpenSession(string accessToken, FacebookMeResult me, Dictionary<string, object> graph)
    {
        AllowLogin(accessToken, me, graph);
        SessionOpen = true;
    }

    // Makes an account available without opening a session: the next loginWithReadPermissions succeeds.
    public static void AllowLogin(string accessToken, FacebookMeResult me, Dictionary<string, object> graph)
    {
        AccessToken = accessToken;
        Me = me;
        Graph = graph;
        AccountAvailable = true;
    }

    // Closes the session and removes the account: logins fail again.
    public static void CloseSession()
    {
        SessionOpen = false;
        AccountAvailable = false;
        AccessToken = null;
        Me = null;
        Graph = null;
    }

    // Back to the start: no account, no session, nothing recorded, no plug-in callback pending.
    public static void Reset()
    {
        CloseSession();
        LastPermissions = null;
        Deleted.Clear();
        LastDialogType = null;
        LastDialogOptions = null;
        DialogsShown = 0;
        PluginCallbacks.Clear();
    }
}
