// Stand-in for Prime31's FacebookAndroid and FacebookManager (global): a sign-in that has no Facebook behind it.
// There is no session unless a test opened one through FacebookStandIn; a login raises its result on the next frame.
using System;
using System.Collections.Generic;
using Prime31;

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action<P31Error> loginFailedEvent;
    public static event Action<string> dialogCompletedWithUrlEvent;

    internal static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
    internal static void RaiseLoginFailed(P31Error error) { if (loginFailedEvent != null) loginFailedEvent(error); }
    internal static void RaiseDialogCompleted(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
}

public static class FacebookAndroid
{
    public static void init(bool printDebugOutput) { }

    public static bool isSessionValid()
    {
        return FacebookStandIn.SessionOpen;
    }

    public static string getAccessToken()
    {
        return FacebookStandIn.SessionOpen ? FacebookStandIn.AccessToken : null;
    }

    // On the next frame: opens the session and raises sessionOpenedEvent when a test made an account available,
    // otherwise raises loginFailedEvent.
    public static void loginWithReadPermissions(string[] permissions)
    {
        FacebookStandIn.LastPermissions = permissions;
        PluginCallbacks.Later(delegate
        {
            if (FacebookStandIn.AccountAvailable)
            {
                FacebookStandIn.SessionOpen = true;
                FacebookManager.RaiseSessionOpened();
            }
            else FacebookManager.RaiseLoginFailed(new P31Error("no Facebook on this machine"));
        });
    }

    // Closes the session; the account a test made available stays, so a later login opens it again.
    public static void logout()
    {
        FacebookStandIn.SessionOpen = false;
    }

    // With an open session: records the dialog and raises dialogCompletedWithUrlEvent at once with a success URL.
    public static void showDialog(string dialogType, Dictionary<string, string> options)
    {
        if (!FacebookStandIn.SessionOpen) return;
        FacebookStandIn.LastDialogType = dialogType;
        FacebookStandIn.LastDialogOptions = options;
        FacebookStandIn.DialogsShown++;
        string url = "fbconnect://success?request=" + FacebookStandIn.DialogsShown;
        string to;
        if (options != null && options.TryGetValue("to", out to))
        {
            string[] ids = to.Split(',');
            for (int i = 0; i < ids.Length; i++) url += "&to%5B" + i + "%5D=" + ids[i];
        }
        FacebookManager.RaiseDialogCompleted(url);
    }
}
