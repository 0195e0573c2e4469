// Stand-in for Unity's WWW and WWWForm (UnityEngine): real HTTP through one HttpClient; the request starts on construction and the first poll waits for the answer (at most 15 s).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        /// <summary>
        /// The encoding argument is ignored and the value goes out as UTF-8, whereas Unity's
        /// WWWForm encodes the field with the given encoding.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) => AddField(fieldName, value);

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const int TimeoutSeconds = 15;
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(TimeoutSeconds) };
        private readonly Task m_Request;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        private bool m_Done;
        private Texture2D m_Texture;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                m_Request = Task.CompletedTask;
                return;
            }
            if (postData != null) request.Content = new ByteArrayContent(postData);
            foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
            {
                if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            m_Request = Send(request);
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        ["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase,
                    };
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                    m_ResponseHeaders = headers;
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
            finally
            {
                request.Dispose();
            }
        }

        private void Wait()
        {
            if (m_Done) return;
            try
            {
                if (!m_Request.Wait(TimeSpan.FromSeconds(TimeoutSeconds)) && m_Error == null) m_Error = "Request timeout";
            }
            catch (AggregateException e)
            {
                m_Error = m_Error ?? e.GetBaseException().Message;
            }
            m_Done = true;
        }

        public string url { get; }

        /// <summary>
        /// Blocks until the answer arrives or 15 seconds pass, then always reports true; Unity's
        /// isDone returns false at once while the download runs.
        /// </summary>
        public bool isDone
        {
            get
            {
                Wait();
                return true;
            }
        }

        public override bool keepWaiting
        {
            get
            {
                Wait();
                return false;
            }
        }

        /// <summary>
        /// Only 0 or 1, and in effect 1, since isDone blocks; Unity reports the fraction downloaded
        /// so far.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public string error
        {
            get
            {
                Wait();
                return m_Error;
            }
        }

        public byte[] bytes
        {
            get
            {
                Wait();
                return m_Bytes;
            }
        }

        public string text => Encoding.UTF8.GetString(bytes);

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Wait();
                return m_ResponseHeaders;
            }
        }

        // A blank texture, sized from a PNG header when the answer is one.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2) { name = Path.GetFileName(url) };
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s ?? "");

        /// <summary>
        /// Empty here, so nothing is aborted or freed; Unity's Dispose aborts a download in
        /// progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
