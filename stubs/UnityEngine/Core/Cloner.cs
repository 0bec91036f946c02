// Part of the engine's stand-in (UnityEngine): Object.Instantiate. A GameObject (or the GameObject of
// a component) is copied with all its children and components; the components' serialized fields
// are copied as the engine's serializer would (scripts: public or [SerializeField] fields of
// serializable types; engine and plug-in components: all their fields, their plain objects copied
// too), and references to objects inside the copied tree (delegates too) point at the copies.
// Other objects (meshes, materials, textures ...) are copied field by field, arrays and lists duplicated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        sealed class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int kMaxDepth = 7;

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static bool IsCoreBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        // Engine and plug-in types keep all their state in a copy; the game's scripts only what is serialized.
        static bool CopiesAllFields(Type t)
        {
            Assembly a = t.Assembly;
            // Plug-in code is picked out by its assembly name, and each component from there keeps
            // all its fields, including private, readonly and delegate fields. Unity copies
            // plug-in scripts through the serializer like any other script.
            return a == typeof(Object).Assembly || a.GetName().Name == "Assembly-CSharp-firstpass";
        }

        static bool IsSystemType(Type t)
        {
            string ns = t.Namespace ?? "";
            return t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.");
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcComp != null)
                srcGo = srcComp.gameObject;
            if (srcGo == null)
                return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
            GameObject clone = CloneTree(srcGo, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null)
                    CopyFields(from, pair.Value, map);
            }
            clone.name = srcGo.name + "(Clone)";

            Transform src = srcGo.m_Transform, dst = clone.m_Transform;
            bool asset = parent != null && parent.m_GameObject.m_IsAsset;
            clone.SetAssetTree(asset);
            if (parent != null)
            {
                dst.m_Parent = parent;
                parent.m_Children.Add(dst);
            }
            else
            {
                SceneState.AddRoot(clone);
            }
            if (hasPose)
            {
                dst.position = pos;
                dst.rotation = rot;
            }
            else if (parent == null || worldSpace)
            {
                dst.position = src.position;
                dst.rotation = src.rotation;
            }
            if (clone.activeInHierarchy)
                SceneState.Activate(clone);
            return srcComp != null ? map[srcComp] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, true);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            Transform st = src.m_Transform;
            if (st.GetType() != typeof(Transform))
            {
                Transform t = (Transform)Activator.CreateInstance(st.GetType(), true);
                t.m_GameObject = dst;
                dst.m_Components[0] = t;
                dst.m_Transform = t;
            }
            dst.m_Transform.SetLocalRaw(st.localPosition, st.localRotation, st.localScale);
            map[st] = dst.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed || c is Transform)
                    continue;
                Component nc;
                try
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (Exception e)
                {
                    SceneState.LogException(e);
                    continue;
                }
                nc.m_GameObject = dst;
                nc.m_Enabled = c.m_Enabled;
                dst.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_GameObject.m_Destroyed)
                    continue;
                GameObject dc = CloneTree(child.m_GameObject, map);
                dc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            CopyFields(from, to, map, 0);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); !IsCoreBase(t); t = t.BaseType)
            {
                bool all = CopiesAllFields(t);
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (!all && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))))
                        continue;
                    object copy;
                    if (TryCopy(f.GetValue(from), map, all, depth, out copy))
                        f.SetValue(to, copy);
                }
            }
        }

        // The copy of one serialized value; false where the serializer would not keep it
        // (the copy then keeps what its constructor gave).
        static bool TryCopy(object value, Dictionary<Object, Object> map, bool all, int depth, out object result)
        {
            result = null;
            if (value == null)
                return true;
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                result = map.TryGetValue(obj, out mapped) ? mapped : obj;
                return true;
            }
            Type vt = value.GetType();
            // Any struct is kept whole with all its fields, for scripts too. Unity keeps only
            // structs it can serialize, and only their serialized fields.
            if (vt.IsValueType || value is string)
            {
                result = value;
                return true;
            }
            Delegate del = value as Delegate;
            if (del != null)
            {
                // Scripts' delegates are not serialized; engine and plug-in ones follow their target.
                if (!all)
                    return false;
                result = Rebind(del, map);
                return true;
            }
            // A value nested deeper than kMaxDepth is dropped, and the copy keeps its constructor
            // value. Unity's serializer stops at 10 levels.
            if (depth > kMaxDepth)
                return false;
            Array array = value as Array;
            if (array != null)
            {
                Type et = vt.GetElementType();
                // Multidimensional arrays are cloned here even for scripts. Unity does not
                // serialize them.
                if (array.Rank != 1 || et.IsValueType || et == typeof(string))
                {
                    result = array.Clone();
                    return true;
                }
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e;
                    if (TryCopy(array.GetValue(i), map, all, depth + 1, out e))
                        copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(vt);
                Type et = vt.GetGenericArguments()[0];
                foreach (object item in list)
                {
                    object e;
                    if (!TryCopy(item, map, all, depth + 1, out e))
                        e = et.IsValueType ? Activator.CreateInstance(et) : null;
                    copy.Add(e);
                }
                result = copy;
                return true;
            }
            if (IsSystemType(vt))
                return false;
            if (all || vt.IsDefined(typeof(SerializableAttribute), false))
            {
                // The copy takes the value's runtime type, and a null field stays null. Unity
                // serializes a plain class field as its declared type and fills a null one with a
                // new instance.
                object copy = NewInstance(vt);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        static Delegate Rebind(Delegate del, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate one in del.GetInvocationList())
            {
                Object target = one.Target as Object;
                Object mapped;
                Delegate copy = one;
                if ((object)target != null && map.TryGetValue(target, out mapped))
                    copy = Delegate.CreateDelegate(one.GetType(), mapped, one.Method);
                result = Delegate.Combine(result, copy);
            }
            return result;
        }

        static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(t);
            }
        }

        static Object CloneAsset(Object original)
        {
            // Every field is copied as it is. Arrays and lists are duplicated only one level deep,
            // so their elements and any other referenced objects stay shared with the original.
            // Unity copies a ScriptableObject through its serializer, so nested serialized objects
            // are not shared.
            Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
            copy.NewIdentity();
            for (Type t = copy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (f.IsLiteral)
                        continue;
                    object v = f.GetValue(copy);
                    if (v == null)
                        continue;
                    Type vt = v.GetType();
                    if (v is Array)
                        f.SetValue(copy, ((Array)v).Clone());
                    else if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(copy, Activator.CreateInstance(vt, v));
                }
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
