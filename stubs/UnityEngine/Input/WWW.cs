// Stand-in for the Unity engine's WWW (UnityEngine): a real HTTP GET (System.Net.Http, through the framework's
// default proxy, redirects not followed so 3xx answers are seen), observed from the frame loop: coroutines can
// `yield return` it. Headers as the engine gives them (upper-case names, "STATUS" = the status line).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        sealed class Result
        {
            public byte[] bytes = new byte[0];
            public string error;
            public Dictionary<string, string> headers = new Dictionary<string, string>();
        }

        readonly Task<Result> request;
        Result result;

        public WWW(string url)
        {
            this.url = url;
            request = Fetch(url);
        }

        public string url { get; }

        // Completion is taken over on the caller's (frame loop's) thread when first observed.
        public bool isDone
        {
            get
            {
                if (result == null && request.IsCompleted) result = request.IsFaulted ? new Result { error = request.Exception.GetBaseException().Message } : request.Result;
                return result != null;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return isDone ? result.error : null; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(result.bytes) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? result.headers : new Dictionary<string, string>(); } }

        // A new texture from the downloaded image bytes (an 8x8 placeholder when they are not an image).
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (isDone) t.LoadImage(result.bytes);
                return t;
            }
        }

        public void Dispose() { }

        static async Task<Result> Fetch(string url)
        {
            var r = new Result();
            try
            {
                using (var handler = new HttpClientHandler { AllowAutoRedirect = false })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    r.bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    r.headers["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        r.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (code >= 400) r.error = code + " " + response.ReasonPhrase;
                }
            }
            catch (TaskCanceledException) { r.error = "Request timeout"; }
            catch (Exception e) { r.error = e.GetBaseException().Message; }
            return r;
        }
    }
}
