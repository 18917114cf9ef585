// Stand-in for UnityEngine's web requests (WWW and UnityEngine.Networking.UnityWebRequest): each
// request runs at once on a background task through System.Net.Http (file:// URLs read the file),
// and coroutines can yield on it until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<WebFetch.Reply> task;

        public WWW(string url)
        {
            task = WebFetch.Start(url);
        }

        public override bool keepWaiting => !task.IsCompleted;

        // Reading a result before the request is done waits for it.
        public byte[] bytes => task.Result.data ?? new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        // Null on a 2xx answer, else the failure or the status line.
        public string error => task.Result.error;

        // Nothing native is held: the request's task ends by itself.
        public void Dispose()
        {
        }
    }

    internal static class WebFetch
    {
        private static readonly HttpClient client = new HttpClient();

        internal sealed class Reply
        {
            internal long code;
            internal byte[] data;
            internal string error;
        }

        // A GET of an http(s) or file URL.
        internal static Task<Reply> Start(string url) => Task.Run(() => Fetch(url));

        private static async Task<Reply> Fetch(string url)
        {
            Reply reply = new Reply();
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    bool exists = File.Exists(uri.LocalPath);
                    reply.code = exists ? 200 : 404;
                    reply.data = exists ? File.ReadAllBytes(uri.LocalPath) : null;
                    reply.error = exists ? null : "Cannot open file " + uri.LocalPath;
                    return reply;
                }
                using (HttpResponseMessage response = await client.GetAsync(uri))
                {
                    reply.code = (long)response.StatusCode;
                    reply.data = await response.Content.ReadAsByteArrayAsync();
                    if (reply.code < 200 || reply.code > 299)
                    {
                        reply.error = "HTTP/1.1 " + reply.code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                reply.error = e.Message;
            }
            return reply;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private volatile bool done;

        // A GET request.
        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }

        // 0 while running, 1 once done.
        public float downloadProgress => done ? 1f : 0f;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            WebFetch.Start(url).ContinueWith(t =>
            {
                responseCode = t.Result.code;
                if (downloadHandler != null)
                {
                    downloadHandler.received = t.Result.data ?? new byte[0];
                }
                done = true;
                operation.done = true;
            });
            return operation;
        }

        // Lets go of the download handler, as Unity's request does with its own.
        public void Dispose()
        {
            downloadHandler = null;
        }
    }

    // Done when its request is.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        internal byte[] received;

        public byte[] data => received;
    }

    // The caller decodes data itself (Texture2D.LoadImage).
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture(bool readable)
        {
        }
    }
}
