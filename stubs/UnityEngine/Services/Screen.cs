// Part of the engine's stand-in (UnityEngine): Screen and SystemInfo of a 1280x720 desktop player.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static bool fullScreen { get; set; }
    }

    public static class SystemInfo
    {
        static string s_DeviceId;

        public static int graphicsMemorySize { get { return 2048; } }

        // Stable for this machine: a SHA-1 of its name, in hex.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes("device:" + Environment.MachineName));
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in hash) sb.Append(b.ToString("x2"));
                        s_DeviceId = sb.ToString();
                    }
                }
                return s_DeviceId;
            }
        }
    }
}
