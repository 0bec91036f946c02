// Stand-in for UnityEngine.GameObject (the engine's scene object): its list of components (the
// Transform first), active state with activeInHierarchy following the parents, tag and layer,
// Add/GetComponent(s) matching by "is T", and Find by name, by path and by tag over the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;              // a prefab/template outside the scene: no callbacks, not found
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset)
                SceneState.AddRoot(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any non-null string is taken as a tag. Unity throws for a tag that is not defined in
            // the project.
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                    return false;
                Transform t = m_Transform;
                for (; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                    if ((object)t.m_Parent == null)
                        return !t.m_GameObject.m_IsAsset;
                }
            }
        }

        internal void SetAssetTree(bool asset)
        {
            m_IsAsset = asset;
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.SetAssetTree(asset);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (before != after)
            {
                if (after)
                    SceneState.Activate(this);
                else
                    SceneState.Deactivate(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return m_Transform;
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null)
                        AddComponent(req);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy)
                SceneState.Wake(c);
            return c;
        }

        internal static bool Match(Component c, Type type)
        {
            return (object)c != null && !c.m_Destroyed && type.IsInstanceOfType(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (Match(c, type))
                    return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (Match(c, typeof(T)))
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                Component c = GetComponent(type);
                if (c != null)
                    return c;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                Component c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> into)
        {
            if (includeInactive || activeInHierarchy)
                foreach (Component c in m_Components)
                    if (Match(c, type))
                        into.Add(c);
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.CollectInChildren(type, includeInactive, into);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
                result[i] = (T)(object)list[i];
            return result;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                    continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        // ---- find over the scene ----

        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            if (name.IndexOf('/') >= 0)
            {
                bool fromRoot = name.StartsWith("/");
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject go in SceneState.AllGameObjects())
                {
                    if (go.name != parts[0] || (fromRoot && (object)go.m_Transform.m_Parent != null))
                        continue;
                    Transform t = go.m_Transform;
                    for (int i = 1; i < parts.Length && (object)t != null; i++)
                        t = t.FindDirectChild(parts[i]);
                    if ((object)t != null && t.m_GameObject.activeInHierarchy)
                        return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in SceneState.AllGameObjects())
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An unknown tag just finds nothing here. Unity's FindGameObjectsWithTag and FindWithTag
        /// throw for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in SceneState.AllGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy)
                    list.Add(go);
            return list.ToArray();
        }
    }
}
