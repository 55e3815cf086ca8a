// Stand-in for the Unity engine's UnityWebRequest (UnityEngine.Networking): real HTTP through
// HttpClient, the exchange done when it is sent (the servers are on this machine and answer at once),
// the waiting coroutine resuming on the next frame. A refused connection is a network error; status
// 400 and up is an HTTP error. Post URL-escapes its string as a form body, as Unity's does; Put sends
// its string as it is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = string.Empty;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests time out after 10 seconds and then count as network errors; Unity's
        /// UnityWebRequest has no timeout unless its timeout property is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly string body;
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        UnityWebRequest(string url, string method, string body)
        {
            this.url = url;
            this.method = method;
            this.body = body;
        }

        public string url { get; }
        public string method { get; set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);
        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, "POST", Uri.EscapeDataString(postData));
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, "PUT", bodyData);

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out string v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    string type = requestHeaders.FirstOrDefault(h => h.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase)).Value
                                  ?? "application/x-www-form-urlencoded";
                    request.Content = new StringContent(body, Encoding.UTF8);
                    request.Content.Headers.Remove("Content-Type");
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in requestHeaders.Where(h => !h.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase)))
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = client.Send(request))
                {
                    responseCode = (long)response.StatusCode;
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        responseHeaders[h.Key] = string.Join(", ", h.Value);
                    downloadHandler.text = response.Content.ReadAsStringAsync().Result;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception)
            {
                // Every failure gets this one message here, whether it is a refused connection, a
                // timeout or a malformed URL; Unity reports a message that depends on the failure.
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation { isDone = true, progress = 1f };
        }

        /// <summary>
        /// Dispose does nothing in this stub; Unity's releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
