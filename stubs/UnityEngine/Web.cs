// Stand-in for the Unity engine's web access (WWW, UnityEngine.Networking.UnityWebRequest, DownloadHandler):
// not Unity, only what the project's scripts call. http(s) URLs are fetched with System.Net.Http on a worker
// thread; file:// URLs and plain paths are read from disk at once.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Yielded on in coroutines: waits until the download is done.</summary>
    public class WWW : CustomYieldInstruction
    {
        volatile bool done;
        readonly int frame = Time.frameCount;

        public WWW(string url)
        {
            WebFetch.Start(url, (data, err) =>
            {
                bytes = data;
                error = err;
                done = true;
            });
        }

        public byte[] bytes { get; private set; } = new byte[0];

        /// <summary>Null on success, else the HTTP status or the failure.</summary>
        public string error { get; private set; }

        public bool isDone { get { return done; } }

        // As in Unity, a coroutine waiting on it resumes in a later frame, even when the file was read at once.
        public override bool keepWaiting { get { return !done || Time.frameCount == frame; } }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (texture != null && bytes.Length > 0) texture.LoadImage(bytes);
        }
    }

    static class WebFetch
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Calls done(bytes, error): at once for files, from a worker thread for http(s).</summary>
        internal static void Start(string url, Action<byte[], string> done)
        {
            if (string.IsNullOrEmpty(url))
            {
                done(new byte[0], "Malformed URL");
                return;
            }
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                try { done(File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url), null); }
                catch (Exception e) { done(new byte[0], "Cannot read " + url + ": " + e.Message); }
                return;
            }
            Host.BeginWork();
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await client.GetAsync(url))
                    {
                        var data = await response.Content.ReadAsByteArrayAsync();
                        done(data, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                }
                catch (Exception e) { done(new byte[0], e.Message); }
                finally { Host.EndWork(); }
            });
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequest
    {
        readonly string url;

        UnityWebRequest(string url) { this.url = url; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        /// <summary>Done on the frame after the answer (or the file) has arrived.</summary>
        public AsyncOperation SendWebRequest()
        {
            var op = new AsyncOperation();
            WebFetch.Start(url, (data, err) => Host.RunOnMainThread(() =>
            {
                using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) downloadHandler.text = reader.ReadToEnd();
                op.Finish();
            }));
            return op;
        }
    }
}
