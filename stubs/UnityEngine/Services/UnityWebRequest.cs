// Part of the engine's stand-in (UnityEngine.Networking): UnityWebRequest (2017.1 form) over the same
// transport as WWW.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequest
    {
        readonly string m_Url;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        WebResult m_Result;

        UnityWebRequest(string url) { m_Url = url; }

        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest r = new UnityWebRequest(uri);
            r.downloadHandler = new DownloadHandler();
            return r;
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        // Runs the request to its end; the operation returned is already done.
        public AsyncOperation Send()
        {
            m_Result = WebFetch.Fetch(m_Url, "GET", null, null, m_Headers);
            if (downloadHandler != null) downloadHandler.m_Data = m_Result.bytes;
            return new AsyncOperation(true);
        }

        public bool isDone { get { return m_Result != null; } }
        // In this API generation isError is a failure to reach the server; an HTTP error status is not one.
        public bool isError { get { return m_Result != null && m_Result.networkError; } }
        public string error { get { return isError ? m_Result.error : null; } }
    }
}
