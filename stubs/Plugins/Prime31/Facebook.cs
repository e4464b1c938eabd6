// Stand-in for Prime31's Facebook graph client (namespace Prime31): there is no Facebook here, so it answers
// from what a test gave FacebookStandIn (the profile and the graph results) and fails without an open session.
using System;

namespace Prime31
{
    public enum HTTPVerb { DELETE }

    public class FacebookMeResult
    {
        public string id;
        public string name;
        public string username;
        public string email;
        public string gender;
    }

    public class P31Error
    {
        public P31Error(string message) { this.message = message; }
        public string message { get; private set; }
        public override string ToString() { return message; }
    }

    public class Facebook
    {
        static readonly Facebook single = new Facebook();
        public static Facebook instance { get { return single; } }

        // Answers at once: (null, profile) with an open session, otherwise an error text and null.
        public void getMe(Action<string, FacebookMeResult> completionHandler)
        {
            if (!FacebookStandIn.SessionOpen) completionHandler("no Facebook session", null);
            else if (FacebookStandIn.Me == null) completionHandler("no profile for this session", null);
            else completionHandler(null, FacebookStandIn.Me);
        }

        // Answers at once from FacebookStandIn's graph map; objects come as JsonObject and arrays as JsonArray.
        public void graphRequest(string graphPath, Action<string, object> completionHandler)
        {
            object result;
            if (!FacebookStandIn.SessionOpen) completionHandler("no Facebook session", null);
            else if (FacebookStandIn.Graph == null || !FacebookStandIn.Graph.TryGetValue(graphPath, out result)) completionHandler("unknown graph path " + graphPath, null);
            else completionHandler(null, Json.toPluginTree(result));
        }

        // Only DELETE is used: it records the path in FacebookStandIn.Deleted and answers (null, true).
        public void graphRequest(string graphPath, HTTPVerb verb, Action<string, object> completionHandler)
        {
            if (verb != HTTPVerb.DELETE) { graphRequest(graphPath, completionHandler); return; }
            if (!FacebookStandIn.SessionOpen) { completionHandler("no Facebook session", null); return; }
            FacebookStandIn.Deleted.Add(graphPath);
            completionHandler(null, true);
        }
    }
}
