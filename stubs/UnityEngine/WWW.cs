// Stand-in for Unity's WWW and WWWForm: a real HTTP POST of the form's fields. The setting WWW_BASE (for example
// http://127.0.0.1:8080) sends each request there instead of the URL's own scheme and host, keeping path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, "" + i);
        }
    }

    public class WWW
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Task<string> request;

        public WWW(string url, WWWForm form)
        {
            string wwwBase = Environment.GetEnvironmentVariable("WWW_BASE");
            if (!string.IsNullOrEmpty(wwwBase)) url = wwwBase.TrimEnd('/') + new Uri(url).PathAndQuery;
            request = Post(url, form);
        }

        static async Task<string> Post(string url, WWWForm form)
        {
            HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        public string error
        {
            get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
        }

        public string text
        {
            get { return request.IsCompletedSuccessfully ? request.Result : ""; }
        }
    }
}
