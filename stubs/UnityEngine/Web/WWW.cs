// Unity engine stand-in: WWW and WWWForm. A real HTTP request (GET, or POST of the form as
// application/x-www-form-urlencoded) runs in the background; a coroutine waits for it with `yield return www`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly object _lock = new object();
        private bool _done;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            var fields = form == null ? null : form.Fields.ToList();
            Task.Run(() => Send(url, fields));
        }

        private async Task Send(string url, List<KeyValuePair<string, string>> fields)
        {
            byte[] body = null;
            string error = null;
            try
            {
                var request = fields == null
                    ? new HttpRequestMessage(HttpMethod.Get, url)
                    : new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(fields) };
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            lock (_lock)
            {
                _bytes = body ?? new byte[0];
                _error = error;
                _done = true;
            }
        }

        public bool isDone
        {
            get { lock (_lock) return _done; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>The response body ("" until done).</summary>
        public byte[] bytes
        {
            get { lock (_lock) return _bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>Null on success; the HTTP status or the network failure otherwise.</summary>
        public string error
        {
            get { lock (_lock) return _error; }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
