// Part of the engine's stand-in (UnityEngine): Application (paths set by the start, a desktop player),
// RuntimePlatform and SystemLanguage.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Unity's numbering; WindowsWebPlayer is the Unity 5 member that later versions dropped.
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    // Unity's numbering.
    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Korean = 23,
    }

    public static class Application
    {
        static string s_DataPath = Directory.GetCurrentDirectory();
        static string s_PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
        static string s_StreamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        static RuntimePlatform s_Platform = RuntimePlatform.WindowsPlayer;

        // Host side (not Unity's): what the scripts asked of the application.
        public static bool HostQuitRequested;
        public static readonly List<string> HostOpenedUrls = new List<string>();

        public static void HostSetPaths(string dataPath, string persistentDataPath, string streamingAssetsPath)
        {
            s_DataPath = dataPath;
            s_PersistentDataPath = persistentDataPath;
            s_StreamingAssetsPath = streamingAssetsPath;
            // The engine makes sure the persistent folder exists before any script runs.
            if (!string.IsNullOrEmpty(persistentDataPath)) Directory.CreateDirectory(persistentDataPath);
        }

        // Host side (not in CONTRACTS.md): another platform for the scripts' platform branches.
        public static void HostSetPlatform(RuntimePlatform platform) { s_Platform = platform; }

        public static string dataPath { get { return s_DataPath; } }
        public static string persistentDataPath { get { return s_PersistentDataPath; } }
        public static string streamingAssetsPath { get { return s_StreamingAssetsPath; } }
        public static RuntimePlatform platform { get { return s_Platform; } }
        public static bool runInBackground { get; set; }

        public static void Quit()
        {
            Console.Out.WriteLine("[Application.Quit]");
            HostQuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[Application.OpenURL] " + url);
            HostOpenedUrls.Add(url);
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(int index)
        {
            SceneManager.LoadScene(index);
        }
    }
}
