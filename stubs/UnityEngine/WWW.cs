// Stand-in for UnityEngine.WWW and WWWForm: real HTTP requests sent in the background; the frame
// loop polls isDone. A request with a body is a POST, one without is a GET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        HttpWebRequest request;
        volatile bool done;
        byte[] received = new byte[0];
        string failure;
        Dictionary<string, string> headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> requestHeaders)
        {
            this.url = url;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = postData == null ? "GET" : "POST";
                request.Proxy = null;
                foreach (var header in requestHeaders)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        request.ContentType = header.Value;
                    else if (string.Equals(header.Key, "User-Agent", StringComparison.OrdinalIgnoreCase))
                        request.UserAgent = header.Value;
                    else if (string.Equals(header.Key, "Accept", StringComparison.OrdinalIgnoreCase))
                        request.Accept = header.Value;
                    else // a name with characters HTTP does not allow in one (items[0]) goes URL-escaped
                        request.Headers[Uri.EscapeDataString(header.Key)] = header.Value;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                done = true;
                return;
            }
            var body = postData;
            ThreadPool.QueueUserWorkItem(_ => Send(body));
        }

        void Send(byte[] body)
        {
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    response = e.Response as HttpWebResponse;
                    if (response == null)
                        throw;
                    failure = (int)response.StatusCode + " " + response.StatusDescription;
                }
                using (response)
                {
                    var read = new Dictionary<string, string>();
                    foreach (string key in response.Headers.AllKeys)
                        read[key.ToUpperInvariant()] = response.Headers[key];
                    read["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
                    var copy = new MemoryStream();
                    using (var stream = response.GetResponseStream())
                        stream.CopyTo(copy);
                    headers = read;
                    received = copy.ToArray();
                }
            }
            catch (Exception e)
            {
                if (failure == null)
                    failure = e.Message;
            }
            done = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress here jumps from 0 to 1 when the request finishes; Unity reports partial
        /// progress during the download.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? received : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }
        public override bool keepWaiting { get { return !done; } }

        public void Dispose()
        {
            if (!done && request != null)
                request.Abort();
        }

        /// <summary>The downloaded image as a blank placeholder of its size (read from a PNG header; 1x1 otherwise).</summary>
        public Texture2D texture
        {
            get
            {
                var data = bytes;
                bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
                return png ? new Texture2D(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]) : new Texture2D(1, 1);
            }
        }

        public bool LoadImageIntoTexture(Texture2D tex)
        {
            var image = texture;
            // Only the image size reaches tex, and its pixels are not filled, unlike Unity, which
            // decodes the downloaded image into it.
            tex.Resize(image.width, image.height);
            return true;
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e) { return System.Web.HttpUtility.UrlEncode(s, e); }

        public static string UnEscapeURL(string s) { return System.Web.HttpUtility.UrlDecode(s, Encoding.UTF8); }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.ToArray())); } }

        public void AddField(string fieldName, string value) { fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}
