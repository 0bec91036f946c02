// Part of the engine's stand-in (UnityEngine): AsyncOperation and SceneManager (scene loads go to the host).
namespace UnityEngine
{
    // The stand-in's operations finish at once; a coroutine yielding one resumes when isDone is true.
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;

        internal AsyncOperation(bool done) { m_IsDone = done; }

        public bool isDone { get { return m_IsDone; } }
    }
}

namespace UnityEngine.SceneManagement
{
    using System;

    public static class SceneManager
    {
        // Host side: called with the build index of every scene load the scripts ask for
        // (SceneManager.LoadScene and Application.LoadLevel).
        public static Action<int> HostLoadRequested;

        public static void LoadScene(int sceneBuildIndex)
        {
            Action<int> handler = HostLoadRequested;
            if (handler != null) handler(sceneBuildIndex);
        }
    }
}
