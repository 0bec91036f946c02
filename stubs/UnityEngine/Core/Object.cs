// Stand-in for UnityEngine.Object (the engine's base of every scene object and asset): identity,
// name, Unity's "fake null" (a destroyed object compares equal to null and converts to false),
// Instantiate (a copy of the object tree, see Cloner.cs), Destroy at the end of the frame,
// DestroyImmediate, DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID = 1;
        // Objects that are neither GameObjects nor Components (meshes, textures, materials ...),
        // held weakly, for FindObjectsOfType.
        static readonly List<WeakReference> s_Assets = new List<WeakReference>();
        static int s_AssetsCompactAt = 256;

        int m_InstanceID;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            // IDs here start at 1 and count up. Unity gives objects made at runtime negative
            // instance IDs.
            m_InstanceID = s_NextInstanceID++;
            if (!(this is GameObject) && !(this is Component))
                RegisterAsset(this);
        }

        internal void NewIdentity()
        {
            m_InstanceID = s_NextInstanceID++;
            m_Destroyed = false;
            if (!(this is GameObject) && !(this is Component))
                RegisterAsset(this);
        }

        static void RegisterAsset(Object obj)
        {
            if (s_Assets.Count >= s_AssetsCompactAt)
            {
                s_Assets.RemoveAll(w => { Object o = w.Target as Object; return (object)o == null || o.m_Destroyed; });
                s_AssetsCompactAt = Math.Max(256, s_Assets.Count * 2);
            }
            s_Assets.Add(new WeakReference(obj));
        }

        internal static List<Object> LiveAssets()
        {
            List<Object> list = new List<Object>();
            foreach (WeakReference w in s_Assets)
            {
                Object o = w.Target as Object;
                if (o != null)
                    list.Add(o);
            }
            return list;
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null)
                    return (object)c.gameObject != null ? c.gameObject.name : "";
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null)
                {
                    if ((object)c.gameObject != null)
                        c.gameObject.name = value;
                    return;
                }
                m_Name = value ?? "";
            }
        }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null)
                return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = IsNull(lhs);
            bool rhsNull = IsNull(rhs);
            if (lhsNull || rhsNull)
                return lhsNull && rhsNull && ((object)lhs == null || (object)rhs == null || ReferenceEquals(lhs, rhs));
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }

        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        // The copy keeps its local position and rotation under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            SceneState.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
                return;
            // allowDestroyingAssets is ignored, so assets are destroyed too. Unity refuses to
            // destroy an asset unless it is true.
            SceneState.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target))
                return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
                go = c.gameObject;
            if (go == null)
                return;
            // The root of whatever object is given gets marked, and objects that are neither
            // GameObjects nor components are ignored. Unity acts only on root GameObjects and
            // their components, and warns otherwise.
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in SceneState.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            // Live assets are included here when the type is neither GameObject nor Component.
            // Unity's FindObjectsOfType returns no assets.
            if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                foreach (Object o in LiveAssets())
                    if (!o.m_Destroyed && type.IsInstanceOfType(o))
                        found.Add(o);
            }
            return found.ToArray();
        }
    }
}
