// Part of the engine's stand-in (UnityEngine): the loaded scene and the frame loop behind
// EngineHost: the root objects in order, the script callbacks found by name through reflection
// (private ones and those of base classes too; the most derived declaration wins), activation with
// Awake/OnEnable/OnDisable, the coroutine scheduler, and the deferred destroy queue.
// An exception thrown by a callback or a coroutine step is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneState
    {
        sealed class Callbacks
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
            public bool Frame; // has Start, Update, LateUpdate or OnGUI
        }

        struct PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        const BindingFlags kDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Component> s_Scripts = new List<Component>(); // awoken components with frame callbacks
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> s_DestroyQueue = new List<PendingDestroy>();
        static readonly Dictionary<Type, Callbacks> s_Callbacks = new Dictionary<Type, Callbacks>();
        static readonly Dictionary<Type, PropertyInfo> s_IsDone = new Dictionary<Type, PropertyInfo>();
        static bool s_InFrame;

        // ---- logging ----

        internal static void LogException(Exception e)
        {
            TargetInvocationException tie = e as TargetInvocationException;
            if (tie != null && tie.InnerException != null)
                e = tie.InnerException;
            Debug.LogException(e);
        }

        internal static void LogError(string message)
        {
            Debug.LogError(message);
        }

        // ---- reflection ----

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        internal static MethodInfo FindMethod(Type type, string name, Type[] args)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, kDeclared, null, args, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        static Callbacks GetCallbacks(Type type)
        {
            Callbacks cb;
            if (s_Callbacks.TryGetValue(type, out cb))
                return cb;
            cb = new Callbacks();
            cb.Awake = FindMethod(type, "Awake", Type.EmptyTypes);
            cb.OnEnable = FindMethod(type, "OnEnable", Type.EmptyTypes);
            cb.Start = FindMethod(type, "Start", Type.EmptyTypes);
            cb.Update = FindMethod(type, "Update", Type.EmptyTypes);
            cb.LateUpdate = FindMethod(type, "LateUpdate", Type.EmptyTypes);
            cb.OnGUI = FindMethod(type, "OnGUI", Type.EmptyTypes);
            cb.OnDisable = FindMethod(type, "OnDisable", Type.EmptyTypes);
            cb.OnDestroy = FindMethod(type, "OnDestroy", Type.EmptyTypes);
            cb.Frame = cb.Start != null || cb.Update != null || cb.LateUpdate != null || cb.OnGUI != null;
            s_Callbacks[type] = cb;
            return cb;
        }

        static void Call(Component c, MethodInfo m)
        {
            if (m == null)
                return;
            try
            {
                m.Invoke(c, null);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        // ---- roots ----

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go))
                s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_Roots.Remove(go);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            if (go.m_Destroyed)
                return;
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
                Collect(child.m_GameObject, into);
        }

        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in s_Roots.ToArray())
                Collect(root, list);
            return list;
        }

        // ---- activation ----

        // Awake (once), then OnEnable when enabled: the component's object has become active.
        internal static void Wake(Component c)
        {
            if (c.m_Destroyed)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Callbacks cb = GetCallbacks(c.GetType());
                if (cb.Frame)
                    s_Scripts.Add(c);
                Call(c, cb.Awake);
            }
            if (!c.m_Destroyed && c.m_Enabled && c.m_GameObject.activeInHierarchy)
                CallOnEnable(c);
        }

        internal static void CallOnEnable(Component c)
        {
            if (c.m_OnEnableCalled || c.m_Destroyed)
                return;
            c.m_OnEnableCalled = true;
            Call(c, GetCallbacks(c.GetType()).OnEnable);
        }

        internal static void CallOnDisable(Component c)
        {
            if (!c.m_OnEnableCalled)
                return;
            c.m_OnEnableCalled = false;
            Call(c, GetCallbacks(c.GetType()).OnDisable);
        }

        // The object has become active in the hierarchy: wake its components and its active children.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                Wake(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy)
                    Activate(child.m_GameObject);
        }

        // The object has become inactive in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    StopCoroutines(mb, null, null, null);
                CallOnDisable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf)
                    Deactivate(child.m_GameObject);
        }

        // ---- coroutines ----

        internal static IEnumerator CallCoroutineMethod(MonoBehaviour owner, string methodName)
        {
            MethodInfo m = FindMethod(owner.GetType(), methodName, Type.EmptyTypes);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            try
            {
                return (IEnumerator)m.Invoke(owner, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || (object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_MethodName = methodName;
            co.m_Routine = routine;
            co.m_Stack.Add(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine, Coroutine which)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Done || !ReferenceEquals(co.m_Owner, owner))
                    continue;
                if (methodName != null && co.m_MethodName != methodName)
                    continue;
                if (routine != null && !ReferenceEquals(co.m_Routine, routine))
                    continue;
                if (which != null && !ReferenceEquals(co, which))
                    continue;
                Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            co.m_Wait = null;
        }

        // Runs the innermost routine to its next yield. A yielded IEnumerator runs nested at once;
        // when a nested routine ends, the one that yielded it goes on in the same step, unless the
        // nested one ended in the step it was started (then it goes on next frame).
        static void Step(Coroutine co)
        {
            IEnumerator fresh = null;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Completed(co);
                    return;
                }
                IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
                    if (co.m_Stack.Count == 0)
                    {
                        Completed(co);
                        return;
                    }
                    if (ReferenceEquals(top, fresh))
                    {
                        Wait(co, null);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    co.m_Stack.Add(nested);
                    fresh = nested;
                    continue;
                }
                Wait(co, y);
                return;
            }
        }

        // A coroutine ran to its end: the ones that yielded it go on at once, as in the engine.
        static void Completed(Coroutine co)
        {
            Finish(co);
            if (!s_InFrame)
                return;
            foreach (Coroutine w in s_Coroutines.ToArray())
            {
                if (w.m_Done || !ReferenceEquals(w.m_Wait, co) || w.m_WaitFrame >= Time.frameCount)
                    continue;
                if (w.m_Owner.m_Destroyed || !w.m_Owner.m_GameObject.activeInHierarchy)
                    continue;
                Step(w);
            }
        }

        // A yield made between frames (a host call) counts as made in the frame just run.
        static void Wait(Coroutine co, object y)
        {
            co.m_Wait = y;
            co.m_WaitFrame = s_InFrame ? Time.frameCount : Time.frameCount - 1;
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null)
                co.m_WaitUntil = Time.time + ws.m_Seconds;
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.m_WaitFrame)
                return false;
            object w = co.m_Wait;
            if (w == null)
                return true;
            if (w is WaitForSeconds)
                return Time.time >= co.m_WaitUntil - 1e-5f;
            Coroutine other = w as Coroutine;
            if (other != null)
                return other.m_Done;
            CustomYieldInstruction custom = w as CustomYieldInstruction;
            if (custom != null)
                return !custom.keepWaiting;
            PropertyInfo isDone;
            Type type = w.GetType();
            if (!s_IsDone.TryGetValue(type, out isDone))
            {
                isDone = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (isDone != null && isDone.PropertyType != typeof(bool))
                    isDone = null;
                s_IsDone[type] = isDone;
            }
            return isDone == null || (bool)isDone.GetValue(w, null);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                    continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co);
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(co);
                    continue;
                }
                if (ready)
                    Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            PendingDestroy p;
            p.Target = obj;
            p.Due = Time.time + Math.Max(0f, t);
            s_DestroyQueue.Add(p);
        }

        static void RunDestroyQueue()
        {
            for (int round = 0; round < 100; round++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < s_DestroyQueue.Count; i++)
                {
                    if (s_DestroyQueue[i].Due <= Time.time + 1e-5f || s_DestroyQueue[i].Target.m_Destroyed)
                    {
                        due.Add(s_DestroyQueue[i].Target);
                        s_DestroyQueue.RemoveAt(i--);
                    }
                }
                if (due.Count == 0)
                    return;
                foreach (Object o in due)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
                DestroyGameObject(go);
            else if (c != null)
                DestroyComponent(c);
            else
                obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
                Deactivate(go);
            DestroyTree(go);
            Transform t = go.m_Transform;
            if ((object)t.m_Parent != null)
                t.m_Parent.m_Children.Remove(t);
            else
                RemoveRoot(go);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed)
                    continue;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    StopCoroutines(mb, null, null, null);
                if (c.m_Awoken)
                    Call(c, GetCallbacks(c.GetType()).OnDestroy);
            }
            // every component of the object stays reachable until all their OnDestroy have run
            foreach (Component c in go.m_Components)
                c.m_Destroyed = true;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                DestroyTree(child.m_GameObject);
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the GameObject instead.");
                return;
            }
            GameObject go = c.m_GameObject;
            CallOnDisable(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
                StopCoroutines(mb, null, null, null);
            if (c.m_Awoken)
                Call(c, GetCallbacks(c.GetType()).OnDestroy);
            c.m_Destroyed = true;
            if (go != null)
                go.m_Components.Remove(c);
        }

        internal static void UnloadScene()
        {
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_DontDestroyOnLoad && !root.m_Destroyed)
                    DestroyNow(root);
            s_DestroyQueue.RemoveAll(p => p.Target.m_Destroyed);
        }

        // ---- the frame ----

        static bool Runs(Component c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.m_Awoken && c.m_GameObject.activeInHierarchy;
        }

        internal static void RunFrame(float frameSeconds)
        {
            s_InFrame = true;
            try
            {
                RunFramePhases(frameSeconds);
            }
            finally
            {
                s_InFrame = false;
            }
            Time.time += Time.deltaTime;
            // realtimeSinceStartup grows by the host's frameSeconds, not by the wall clock as in
            // Unity. Time.time, realtimeSinceStartup and frameCount change only here, after all
            // phases, so every callback in one frame reads the same values.
            Time.s_Realtime += frameSeconds;
            Time.frameCount++;
        }

        static void HostHook(Action hook)
        {
            try
            {
                hook();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>
        /// Each frame runs Start, Update, coroutines, LateUpdate, one OnGUI pass and then the
        /// destroy queue. Unity also runs FixedUpdate and physics steps, which have no phase here.
        /// </summary>
        static void RunFramePhases(float frameSeconds)
        {
            Time.unscaledDeltaTime = frameSeconds;
            Time.deltaTime = frameSeconds * Time.timeScale;
            HostHook(Input.HostBeginFrame);

            s_Scripts.RemoveAll(c => c.m_Destroyed);
            Component[] scripts = s_Scripts.ToArray();
            foreach (Component c in scripts)
            {
                if (c.m_Started || !Runs(c))
                    continue;
                c.m_Started = true;
                Call(c, GetCallbacks(c.GetType()).Start);
            }
            foreach (Component c in scripts)
                if (c.m_Started && Runs(c))
                    Call(c, GetCallbacks(c.GetType()).Update);

            RunCoroutines();

            foreach (Component c in s_Scripts.ToArray())
                if (c.m_Started && Runs(c))
                    Call(c, GetCallbacks(c.GetType()).LateUpdate);

            HostHook(GUI.HostBeginOnGUI);
            // OnGUI runs once per frame here, between the host's begin and end hooks. Unity calls
            // OnGUI several times per frame, once for each GUI event such as layout and repaint.
            foreach (Component c in s_Scripts.ToArray())
                if (c.m_Started && Runs(c))
                    Call(c, GetCallbacks(c.GetType()).OnGUI);
            HostHook(GUI.HostEndOnGUI);

            RunDestroyQueue();
        }
    }
}
