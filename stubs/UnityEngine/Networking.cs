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
    public class WWW : CustomYieldInstruction
    {
        private readonly Task<WebFetch.Reply> task;

        public WWW(string url)
        {
            task = WebFetch.Start(url, null);
        }

        public bool isDone => task.IsCompleted;

        public override bool keepWaiting => !task.IsCompleted;

        // Reading a result before the request is done waits for it.
        public byte[] bytes => task.Result.data ?? new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        // Null on a 2xx answer, else the failure or the status line.
        public string error => task.Result.error;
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
        internal static Task<Reply> Start(string url, Action<float> progress) => Task.Run(() => Fetch(url, progress));

        private static async Task<Reply> Fetch(string url, Action<float> progress)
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
                using (HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    reply.code = (long)response.StatusCode;
                    long length = response.Content.Headers.ContentLength ?? 0;
                    MemoryStream body = new MemoryStream();
                    byte[] buffer = new byte[16384];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        if (length > 0 && progress != null)
                        {
                            progress(Math.Min(1f, (float)body.Length / length));
                        }
                    }
                    reply.data = body.ToArray();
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
    public class UnityWebRequest
    {
        private volatile bool done;
        private float progress;

        // A GET request.
        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public bool isDone => done;

        // 0..1: received over announced length while running, 1 once done.
        public float downloadProgress => done ? 1f : progress;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            WebFetch.Start(url, p => progress = p).ContinueWith(t =>
            {
                responseCode = t.Result.code;
                error = t.Result.error;
                if (downloadHandler != null)
                {
                    downloadHandler.received = t.Result.data ?? new byte[0];
                }
                done = true;
                operation.done = true;
            });
            return operation;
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

        public string text => received == null ? null : Encoding.UTF8.GetString(received);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // The texture decodes from the received data on first read.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D decoded;

        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture
        {
            get
            {
                if ((object)decoded == null && received != null)
                {
                    Texture2D t = new Texture2D(1, 1);
                    decoded = t.LoadImage(received) ? t : null;
                }
                return decoded;
            }
        }
    }
}
