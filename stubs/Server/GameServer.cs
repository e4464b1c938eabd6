// Stand-in for the game's config server, AMF gateways and XML helpers (analysis/server.txt 2.0-2.4), on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Amf;

namespace BubblesServer
{
    public sealed class GameServer : IDisposable
    {
        public const string MobileGateway = "/bubbleAge/bubbleShooterMobi/public/gateway.php";
        public const string FacebookGateway = "/bubbleAge/bubbleShooter/public/gateway.php";
        public const string AppRequestsPath = "/appreqi.php", RandomFriendsPath = "/return_friends.php", ConfPath = "/public/conf.json";

        readonly HttpListener _listener;
        readonly GameService _service;

        /// <summary>"http://127.0.0.1:PORT"</summary>
        public string BaseAddress { get; }
        public ServerState State { get; }
        /// <summary>Gets one line per request when set (the console program prints them).</summary>
        public Action<string> Log { get; set; }

        /// <param name="port">0 picks a free port.</param>
        /// <param name="dataFile">null: data.json beside the assembly.</param>
        public GameServer(int port = 0, string dataFile = null)
        {
            State = new ServerState(GameData.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            _service = new GameService(State);
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { listener.Close(); continue; }
                _listener = listener;
                BaseAddress = "http://127.0.0.1:" + p;
                break;
            }
            Task.Run(Serve);
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; } // stopped
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            int status = 200;
            string type = "text/plain";
            byte[] reply;
            try
            {
                byte[] body;
                using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
                if (req.HttpMethod == "GET" && path == ConfPath)
                {
                    type = "application/json";
                    reply = Utf8(JsonSerializer.Serialize(new Dictionary<string, string> {
                        { "MOBILE_API_URL", BaseAddress + MobileGateway },
                        { "FACEBOOK_API_URL", BaseAddress + FacebookGateway },
                        { "FACEBOOK_APPREQUESTS_URL", BaseAddress + AppRequestsPath },
                        { "FACEBOOK_RANDOM_FRIENDS_URL", BaseAddress + RandomFriendsPath } }));
                }
                else if (req.HttpMethod == "POST" && (path == MobileGateway || path == FacebookGateway))
                {
                    type = "application/x-amf";
                    reply = Gateway(body);
                }
                else if (req.HttpMethod == "POST" && path == AppRequestsPath)
                {
                    type = "text/xml";
                    string uid = Form(Encoding.UTF8.GetString(body), "uid");
                    lock (State)
                        reply = Utf8(new XElement("AppRequests", State.AppRequests.Where(r => uid != null && r.TargetUid == uid).Select(r =>
                            new XElement("request", new XAttribute("id", r.Id ?? ""),
                                new XElement("gift_name", r.GiftName), new XElement("gift_qty", r.GiftQty),
                                new XElement("target_name", r.TargetName ?? ""), new XElement("target_uid", r.TargetUid ?? ""),
                                new XElement("sender_name", r.SenderName ?? ""), new XElement("sender_uid", r.SenderUid ?? "")))).ToString(SaveOptions.DisableFormatting));
                }
                else if (req.HttpMethod == "GET" && path == RandomFriendsPath)
                {
                    type = "text/xml";
                    var friends = State.Data.RandomFriends ?? new List<GameData.FriendDef>();
                    reply = Utf8(new XElement("friends", new XAttribute("friendString",
                        string.Join("#", friends.Select(f => f.Name + "|" + f.Photo + "|" + f.Id)))).ToString(SaveOptions.DisableFormatting));
                }
                else
                {
                    status = 404;
                    reply = Utf8("Not found: " + req.HttpMethod + " " + path);
                }
            }
            catch (Exception e)
            {
                status = 500;
                type = "text/plain";
                reply = Utf8(e.ToString());
            }
            Log?.Invoke(req.HttpMethod + " " + path + " -> " + status);
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = reply.Length;
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // the client went away
        }

        /// <summary>One AMF packet: every body answered in order, "/N/onResult" or "/N/onStatus".</summary>
        byte[] Gateway(byte[] body)
        {
            AMFMessage request = AMFMessage.FromBytes(body), response = new AMFMessage();
            object credentials = request.Headers.FirstOrDefault(h => h.Name == "data")?.Content;
            foreach (var b in request.Bodies)
            {
                object content = b.Content;
                while (content is Amf3Wrapper w) content = w.Content;
                IList<object> args = content is Amf3Array a ? a.DenseArray : content as List<object> ?? new List<object>();
                object result;
                string outcome = "/onResult";
                try
                {
                    lock (State) result = new Amf3Wrapper(_service.Call(b.Target, args, credentials));
                }
                catch (ServiceFault f)
                {
                    outcome = "/onStatus";
                    result = Fault(f.Code, f.Message);
                }
                catch (Exception e)
                {
                    outcome = "/onStatus";
                    result = Fault("Server.Processing", b.Target + ": " + e.Message);
                }
                Log?.Invoke("  " + b.Target + " -> " + outcome.Substring(1));
                response.Bodies.Add(new AMFBody(b.Response + outcome, "null", result));
            }
            return response.ToBytes();
        }

        static Amf3Object Fault(string code, string description)
        {
            var o = new Amf3Object();
            o["code"] = code;
            o["message"] = description; // what RemoteManager reads from an onStatus body
            return o;
        }

        static string Form(string body, string key)
        {
            foreach (string pair in body.Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i > 0 && WebUtility.UrlDecode(pair.Substring(0, i)) == key) return WebUtility.UrlDecode(pair.Substring(i + 1));
            }
            return null;
        }

        static byte[] Utf8(string s) { return new UTF8Encoding(false).GetBytes(s); }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
