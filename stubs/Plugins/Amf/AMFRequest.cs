// Replaces the AMF remoting library the game used (not available here): requests, responses and global headers.
using System.Collections.Generic;

namespace Amf
{
    public delegate void OnResponseDelegate(object data);

    /// <summary>One remote call: Service.Method with an argument array. The transport (RemoteManager)
    /// builds the message with CreateMessage and reports back through DispatchSuccess / DispatchFail.</summary>
    public class AMFRequest
    {
        static readonly List<AMFHeader> globalHeaders = new List<AMFHeader>();

        public string Service;
        public string Method;
        public Amf3Array Arguments;
        public event OnResponseDelegate successHandler;
        public event OnResponseDelegate failHandler;

        public AMFRequest(string service, string method, Amf3Array arguments)
        {
            Service = service;
            Method = method;
            Arguments = arguments;
        }

        /// <summary>Sets a header sent with every later request, replacing one of the same name.</summary>
        public static void addGlobalHeader(string name, bool mustUnderstand, object content)
        {
            globalHeaders.RemoveAll(h => h.Name == name);
            globalHeaders.Add(new AMFHeader(name, mustUnderstand, content));
        }

        public static void ClearGlobalHeaders() { globalHeaders.Clear(); }

        /// <summary>The current global headers and one body: Target "Service.Method", Content = Arguments.</summary>
        public AMFMessage CreateMessage(string responseUri)
        {
            var m = new AMFMessage();
            foreach (var h in globalHeaders) m.Headers.Add(new AMFHeader(h.Name, h.MustUnderstand, h.Content));
            m.Bodies.Add(new AMFBody(Service + "." + Method, responseUri, Arguments));
            return m;
        }

        public void DispatchSuccess(AMFResponse response) { successHandler?.Invoke(response); }
        public void DispatchFail(string error) { failHandler?.Invoke(error); }
    }

    /// <summary>The reply body of a request; the client reads response.body.Content.</summary>
    public class AMFResponse
    {
        public AMFBody body { get; }
        public AMFResponse(AMFBody body) { this.body = body; }
    }
}
