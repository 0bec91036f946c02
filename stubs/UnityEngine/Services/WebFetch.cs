// Part of the engine's stand-in (UnityEngine): the transport behind WWW and UnityWebRequest. file://
// URLs and plain paths are read from disk; http(s) goes through System.Net to this machine only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine
{
    internal sealed class WebResult
    {
        public byte[] bytes = new byte[0];
        public string error;            // null on success
        public bool networkError;       // no answer at all (as opposed to an HTTP error status)
    }

    internal static class WebFetch
    {
        /// <summary>
        /// Requests here give up after ten seconds, while Unity's WWW and UnityWebRequest set no
        /// timeout unless the caller asks for one.
        /// </summary>
        const int TimeoutMs = 10000;

        public static WebResult Fetch(string url, string method, byte[] body, string contentType, IDictionary<string, string> headers)
        {
            WebResult r = new WebResult();
            if (string.IsNullOrEmpty(url))
            {
                r.error = "Empty URL";
                r.networkError = true;
                return r;
            }

            Uri uri;
            bool hasScheme = url.IndexOf("://", StringComparison.Ordinal) > 0;
            if (!hasScheme)
                return FromFile(StripQuery(url), method, body, contentType, r);
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                r.error = "Malformed URL";
                r.networkError = true;
                return r;
            }
            if (uri.IsFile)
                return FromFile(uri.LocalPath, method, body, contentType, r);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                r.error = "Unsupported protocol";
                r.networkError = true;
                return r;
            }
            // Any http(s) host that is not loopback fails here as if it could not be resolved,
            // while Unity would contact it.
            if (!IsThisMachine(uri))
            {
                r.error = "Cannot resolve destination host";
                r.networkError = true;
                return r;
            }
            return FromHttp(uri, method, body, contentType, headers, r);
        }

        static string StripQuery(string path)
        {
            int q = path.IndexOf('?');
            return q >= 0 ? path.Substring(0, q) : path;
        }

        static bool IsThisMachine(Uri uri)
        {
            if (uri.IsLoopback) return true;
            IPAddress ip;
            return IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip);
        }

        // A read of the file; a POST of form files to a folder stores them there (the upload side of
        // a file server pointed at a local folder).
        static WebResult FromFile(string path, string method, byte[] body, string contentType, WebResult r)
        {
            try
            {
                if (method == "POST" && Directory.Exists(path))
                {
                    foreach (KeyValuePair<string, byte[]> f in WWWForm.FilesOf(body, contentType))
                        File.WriteAllBytes(Path.Combine(path, Path.GetFileName(f.Key)), f.Value);
                    return r;
                }
                r.bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException))
                    throw;
                r.error = "Couldn't open file " + path;
                r.networkError = true;
            }
            return r;
        }

        static WebResult FromHttp(Uri uri, string method, byte[] body, string contentType, IDictionary<string, string> headers, WebResult r)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
            req.Method = method;
            req.Timeout = TimeoutMs;
            req.ReadWriteTimeout = TimeoutMs;
            req.Proxy = null;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    string name = h.Key.ToLowerInvariant();
                    if (name == "content-type") contentType = h.Value;
                    else if (name == "user-agent") req.UserAgent = h.Value;
                    else if (name == "accept") req.Accept = h.Value;
                    else if (name == "content-length" || name == "host" || name == "connection") continue;
                    else req.Headers[h.Key] = h.Value;
                }
            }
            try
            {
                if (body != null)
                {
                    req.ContentType = contentType;
                    req.ContentLength = body.Length;
                    using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    ReadResponse(resp, r);
            }
            catch (WebException e)
            {
                HttpWebResponse resp = e.Response as HttpWebResponse;
                if (resp != null)
                {
                    using (resp) ReadResponse(resp, r);
                    r.error = (int)resp.StatusCode + " " + resp.StatusDescription;
                }
                else
                {
                    r.error = e.Message;
                    r.networkError = true;
                }
            }
            return r;
        }

        static void ReadResponse(HttpWebResponse resp, WebResult r)
        {
            MemoryStream ms = new MemoryStream();
            using (Stream s = resp.GetResponseStream()) s.CopyTo(ms);
            r.bytes = ms.ToArray();
        }
    }
}
