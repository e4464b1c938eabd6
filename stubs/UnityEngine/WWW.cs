// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (engine not available here): real HTTP through HttpClient,
// with every request sent to WWW.BaseAddress (a server on this machine) keeping the path and query of the given URL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder _data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_data.Length > 0) _data.Append('&');
            _data.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }

        public Hashtable headers
        {
            get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; }
        }
        public byte[] data { get { return Encoding.UTF8.GetBytes(_data.ToString()); } }
    }

    public class WWW : IDisposable
    {
        /// <summary>
        /// A request here fails with an error after 30 seconds, whereas Unity's WWW has no timeout
        /// setting of its own.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // Every request goes here, keeping the path and query of the URL the code gives.
        public static string BaseAddress { get; set; } =
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BUBBLES_BASE_URL"))
                ? "http://127.0.0.1:8765" : Environment.GetEnvironmentVariable("BUBBLES_BASE_URL");

        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        volatile bool _done;
        string _error;
        byte[] _bytes;
        Texture2D _texture;

        public WWW(string url) : this(url, HttpMethod.Get, null, null) { }
        public WWW(string url, WWWForm form) : this(url, HttpMethod.Post, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(url, HttpMethod.Post, postData, headers == null ? null : new Hashtable(headers)) { }

        WWW(string url, HttpMethod method, byte[] body, Hashtable headers)
        {
            HttpRequestMessage request;
            try { request = BuildRequest(url, method, body, headers); }
            catch (Exception e) { _error = e.Message; _done = true; return; }
            Task.Run(() => Send(request));
        }

        // The address actually called: BaseAddress + path and query of url.
        public static string Rewrite(string url)
        {
            string pathAndQuery;
            Uri u;
            if (Uri.TryCreate(url, UriKind.Absolute, out u) && (u.Scheme == "http" || u.Scheme == "https"))
                pathAndQuery = u.PathAndQuery;
            else
                pathAndQuery = url.StartsWith("/") ? url : "/" + url;
            return BaseAddress.TrimEnd('/') + pathAndQuery;
        }

        static HttpRequestMessage BuildRequest(string url, HttpMethod method, byte[] body, Hashtable headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, Rewrite(url));
            if (method == HttpMethod.Post)
            {
                request.Content = new ByteArrayContent(body ?? new byte[0]);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (DictionaryEntry h in headers)
                {
                    string name = h.Key.ToString(), value = h.Value == null ? "" : h.Value.ToString();
                    if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content == null) continue;
                        request.Content.Headers.Remove(name);
                        request.Content.Headers.TryAddWithoutValidation(name, value);
                    }
                    else request.Headers.TryAddWithoutValidation(name, value);
                }
            }
            return request;
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await Client.SendAsync(request, _cts.Token).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                Exception s = e;
                while (s != null && !(s is SocketException)) s = s.InnerException;
                _error = (s ?? e).Message;
            }
            finally { _done = true; }
        }

        public bool isDone { get { return _done; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // Images are not decoded: a downloaded picture becomes a blank texture.
        public Texture2D texture { get { return _texture ?? (_texture = new Texture2D(2, 2)); } }

        public void Dispose() { _cts.Cancel(); }
    }
}
