/*
 * A request is assembled in steps, first the constructor and then AddHeader and SetPostBytes, and
 * nothing is sent until Start. Start creates a new HttpClient for that one call and waits
 * synchronously for the status and the whole body. It builds a single HTTPResponse on the success
 * path or the exception path, then passes it to the callback on the thread that called Start.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace AlroZa
{
    /// <summary>
    /// One HTTP request; Start blocks until the answer and hands it to the callback. A failure comes back as a
    /// response with Error set (and StatusCode when the server answered).
    /// </summary>
    public class HTTPRequest
    {
        private string url;
        private string method;
        /// <summary>
        /// Milliseconds, set as HttpClient.Timeout. A value of -1 equals Timeout.InfiniteTimeSpan
        /// and means no limit. A value of 0 makes the setter throw, and the catch turns that into a
        /// response with Error set.
        /// </summary>
        private int timeout;
        private Action<HTTPResponse> callback;
        private Dictionary<string, string> headers = new Dictionary<string, string>();
        private byte[] postBytes;

        public HTTPRequest(string url, string method, int timeout, Action<HTTPResponse> callback)
        {
            this.url = url;
            this.method = method;
            this.timeout = timeout;
            this.callback = callback;
        }

        public void AddHeader(string name, string value)
        {
            // Setting the same name twice keeps only the last value, for example "A":"1" and then
            // "A":"2" sends A: 2.
            headers[name] = value;
        }

        public void SetPostBytes(byte[] bytes)
        {
            postBytes = bytes;
        }

        public void Start()
        {
            HTTPResponse response;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromMilliseconds(timeout);
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // Values are added without format checks, so they go out as given.
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    // Without post bytes the request carries no body, whatever the method.
                    if (postBytes != null)
                    {
                        request.Content = new ByteArrayContent(postBytes);
                    }
                    // Send is the synchronous API, so the calling thread is blocked until the
                    // answer or the timeout.
                    HttpResponseMessage answer = client.Send(request);
                    // The body is read for every status, so a 404 response still carries the
                    // server's error page bytes as well as its StatusCode.
                    response = new HTTPResponse(answer.Content.ReadAsByteArrayAsync().Result);
                    response.StatusCode = (int)answer.StatusCode;
                    // A status outside 200 to 299 also sets Error to the reason phrase. For
                    // example, a 500 answer gives StatusCode 500, its body, and a non-empty Error
                    // branch.
                    if (!answer.IsSuccessStatusCode)
                    {
                        response.Error = answer.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                // No status code or body is set on this path. Error holds the exception message,
                // for example from a timeout, a refused connection or a bad URL.
                response = new HTTPResponse();
                response.Error = e.Message;
            }
            // The callback runs outside the try, so an exception it throws reaches Start's caller
            // instead of becoming an Error response.
            if (callback != null)
            {
                callback(response);
            }
        }
    }
}
