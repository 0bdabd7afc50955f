using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngineCommon
{
    /// <summary>
    /// One HTTP request. Start sends it without blocking the caller, then calls back once with the
    /// response; Error is set on failure or timeout.
    /// </summary>
    public class HttpRequest
    {
        private static HttpClient client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        private string url;
        private string method;
        private int timeout;
        private Action<HttpResponse> callback;
        private List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// method is "GET" or "POST"; timeout is in milliseconds, and -1 waits without limit.
        /// </summary>
        public HttpRequest(string url, string method, int timeout, Action<HttpResponse> callback)
        {
            this.url = url;
            this.method = method;
            this.timeout = timeout;
            this.callback = callback;
        }

        /// <summary>
        /// Adds a form field, sent url-encoded with a POST.
        /// </summary>
        public void AddPostData(string key, string value)
        {
            postData.Add(new KeyValuePair<string, string>(key, value));
        }

        public void Start()
        {
            Task.Run(Send);
        }

        private async Task Send()
        {
            HttpResponse response;
            try
            {
                using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (method == "POST")
                        request.Content = new FormUrlEncodedContent(postData);
                    using (HttpResponseMessage reply = await client.SendAsync(request, cts.Token))
                    {
                        response = new HttpResponse(await reply.Content.ReadAsByteArrayAsync(cts.Token));
                        response.StatusCode = (int)reply.StatusCode;
                        if (!reply.IsSuccessStatusCode)
                            response.Error = response.StatusCode + " " + reply.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                response = new HttpResponse();
                response.Error = e is OperationCanceledException ? "timeout" : e.Message;
            }

            if (callback != null)
                callback(response);
        }
    }
}
