// Part of the engine's stand-in (UnityEngine): WWW and WWWForm. The request runs when the WWW is made,
// so it is done by the time a coroutine yielding it is looked at again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        readonly List<FormFile> m_Files = new List<FormFile>();
        readonly string m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        sealed class FormFile
        {
            public string field, fileName, mimeType;
            public byte[] contents;
        }

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(new FormFile
            {
                field = fieldName,
                contents = contents ?? new byte[0],
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream",
            });
        }

        internal string ContentType
        {
            get { return m_Files.Count > 0 ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded"; }
        }

        internal byte[] Body
        {
            get
            {
                if (m_Files.Count == 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (KeyValuePair<string, string> f in m_Fields)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                MemoryStream ms = new MemoryStream();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    Put(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n"
                        + "Content-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
                }
                foreach (FormFile f in m_Files)
                {
                    Put(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.field + "\"; filename=\""
                        + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n");
                    ms.Write(f.contents, 0, f.contents.Length);
                    Put(ms, "\r\n");
                }
                Put(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Put(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        // The files (name, contents) of a multipart body made by a WWWForm.
        internal static List<KeyValuePair<string, byte[]>> FilesOf(byte[] body, string contentType)
        {
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            const string key = "boundary=";
            int k = contentType == null ? -1 : contentType.IndexOf(key, StringComparison.Ordinal);
            if (body == null || k < 0) return files;
            byte[] delim = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(k + key.Length));
            // Parts start after "--boundary"; the body begins with it (no leading CRLF).
            int pos = IndexOf(body, Encoding.ASCII.GetBytes("--" + contentType.Substring(k + key.Length)), 0);
            while (pos >= 0)
            {
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), pos);
                if (headEnd < 0) break;
                string head = Encoding.UTF8.GetString(body, pos, headEnd - pos);
                int start = headEnd + 4;
                int end = IndexOf(body, delim, start);
                if (end < 0) break;
                const string fn = "filename=\"";
                int f = head.IndexOf(fn, StringComparison.Ordinal);
                if (f >= 0)
                {
                    int fe = head.IndexOf('"', f + fn.Length);
                    byte[] contents = new byte[end - start];
                    Buffer.BlockCopy(body, start, contents, 0, contents.Length);
                    files.Add(new KeyValuePair<string, byte[]>(head.Substring(f + fn.Length, fe - f - fn.Length), contents));
                }
                pos = end + 2;
            }
            return files;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly WebResult m_Result;

        /// <summary>
        /// The fetch finishes inside the constructor and blocks the caller, while Unity's WWW
        /// downloads in the background.
        /// </summary>
        public WWW(string url)
        {
            m_Result = WebFetch.Fetch(url, "GET", null, null, null);
        }

        public WWW(string url, WWWForm form)
        {
            m_Result = form == null
                ? WebFetch.Fetch(url, "GET", null, null, null)
                : WebFetch.Fetch(url, "POST", form.Body, form.ContentType, null);
        }

        /// <summary>
        /// This is always true here, while Unity's WWW reports false until its download ends.
        /// </summary>
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return m_Result.error; } }
        public byte[] bytes { get { return m_Result.bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Result.bytes); } }
    }
}
