// Stand-in for the Unity engine, not Unity itself: WWW, WWWForm and UnityWebRequest doing real
// HTTP through HttpClient, without blocking the caller.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    /// <summary>
    /// One request in flight: a GET, or a url-encoded POST when a form is given.
    /// </summary>
    internal class HttpJob : AsyncOperation
    {
        static readonly HttpClient client = new HttpClient();

        public volatile string error;
        public volatile string text;

        public HttpJob(string url, WWWForm form)
        {
            Task.Run(() => Send(url, form));
        }

        async Task Send(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                {
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }
    }

    public class WWW : IDisposable
    {
        readonly HttpJob job;

        public string url { get; private set; }

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            job = new HttpJob(url, form);
        }

        public string error { get { return job.error; } }

        public bool isDone { get { return job.isDone; } }

        /// <summary>
        /// Jumps from 0 to 1 when the request ends, whereas Unity's WWW reports download progress
        /// in between.
        /// </summary>
        public float progress { get { return job.isDone ? 1 : 0; } }

        public string text { get { return job.text; } }

        /// <summary>
        /// Does nothing in this stub, so a request still in flight runs on, unlike Unity, which
        /// aborts it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly WWWForm form;
        HttpJob job;

        UnityWebRequest(string url, WWWForm form)
        {
            this.url = url;
            this.form = form;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, formData);
        }

        public AsyncOperation SendWebRequest()
        {
            // Each call starts a new request, whereas Unity throws on a second send.
            job = new HttpJob(url, form);
            return job;
        }

        public string error { get { return job == null ? null : job.error; } }

        public void Dispose()
        {
        }
    }
}
