// Part of the engine's stand-in (UnityEngine): the host API that the start (play/) and the tests
// call to run the simulated frames (not the engine's API). One frame is: input, Start for scripts
// new since, Update, coroutines, LateUpdate, OnGUI, the destroy queue, then the clock advances.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Simulated frame length in seconds.
        public static float FrameSeconds = 1f / 30f;

        public static void RunFrame()
        {
            SceneState.RunFrame(FrameSeconds);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                RunFrame();
        }

        // Runs frames until Time.time has advanced by s (at least one frame when s > 0).
        public static void RunSeconds(float s)
        {
            if (s <= 0f)
                return;
            if (Time.timeScale <= 0f)
            {
                RunFrames((int)Math.Ceiling(s / FrameSeconds - 1e-4f));
                return;
            }
            float end = Time.time + s;
            while (Time.time < end - 1e-4f)
                RunFrame();
        }

        // Every live GameObject of the scene, roots in order, each followed by its children (depth first).
        public static IList<GameObject> AllGameObjects()
        {
            return SceneState.AllGameObjects();
        }

        // Destroys at once every scene object whose root is not marked DontDestroyOnLoad.
        public static void UnloadScene()
        {
            SceneState.UnloadScene();
        }

        // A template GameObject outside the scene, as a prefab asset is: its scripts get no
        // callbacks and Find does not see it; Instantiate makes live copies of it.
        public static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true);
        }
    }
}
