// Stand-in for Unity's engine (UnityEngine): WWW and WWWForm, over real HTTP. UNITY_WWW_SERVER
// (such as http://127.0.0.1:PORT) sends every request there in place of the URL's scheme and host.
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

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> answer;

        public WWW(string url, WWWForm form)
        {
            string server = Environment.GetEnvironmentVariable("UNITY_WWW_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            answer = Post(url, new FormUrlEncodedContent(form.fields));
        }

        static async Task<string> Post(string url, HttpContent content)
        {
            HttpResponseMessage response = await client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone
        {
            get { return answer.IsCompleted; }
        }

        public string text
        {
            get { return answer.IsCompletedSuccessfully ? answer.Result : string.Empty; }
        }

        public string error
        {
            get { return answer.IsFaulted ? answer.Exception.InnerException.Message : answer.IsCanceled ? "The request timed out" : null; }
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's WWW frees its request when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
