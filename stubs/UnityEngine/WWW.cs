// Stand-in for Unity's WWW and WWWForm: real HTTP in the background; `yield return www` waits for it.
// EngineSettings.hostMap sends a request for an outside host the code names to another address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        volatile bool done;
        string errorText;
        string body;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(() => Fetch(url, postData, headers));
        }

        public bool isDone { get { return done; } }
        public string error { get { return errorText; } }
        public string text { get { return body; } }

        static string Map(string url)
        {
            Uri uri = new Uri(url);
            string target;
            // Unlike Unity's WWW, which fetches the url as given, this stub fetches a host listed
            // in EngineSettings.hostMap over plain http at the mapped address. It looks the host
            // up with its port first and then alone, and keeps only the path and query.
            if (EngineSettings.hostMap.TryGetValue(uri.Authority, out target) || EngineSettings.hostMap.TryGetValue(uri.Host, out target))
                return "http://" + target + uri.PathAndQuery;
            return url;
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value ?? string.Empty);
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                HttpResponseMessage response = await client.SendAsync(request);
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            done = true;
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }
}
