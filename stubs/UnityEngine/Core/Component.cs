// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the engine's script base
// classes): gameObject/transform, GetComponent* forwarding to the GameObject, enabled with
// OnEnable/OnDisable, and the coroutine calls of MonoBehaviour (scheduler in SceneState.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;        // Awake ran (the object was active once)
        internal bool m_Enabled = true; // Behaviour.enabled; always true for other components
        internal bool m_OnEnableCalled; // OnEnable ran and OnDisable not yet
        internal bool m_Started;        // Start ran

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; } }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (m_Destroyed || (object)m_GameObject == null || !m_Awoken || !m_GameObject.activeInHierarchy)
                    return;
                if (value)
                    SceneState.CallOnEnable(this);
                else
                    SceneState.CallOnDisable(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            return SceneState.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = SceneState.CallCoroutineMethod(this, methodName);
            if (routine == null)
                return null;
            return SceneState.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            SceneState.StopCoroutines(this, methodName, null, null);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
                SceneState.StopCoroutines(this, null, routine, null);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                SceneState.StopCoroutines(this, null, null, routine);
        }

        public void StopAllCoroutines()
        {
            SceneState.StopCoroutines(this, null, null, null);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
