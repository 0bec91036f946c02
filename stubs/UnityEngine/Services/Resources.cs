// Part of the engine's stand-in (UnityEngine): Resources, an asset registry by path. The project's
// assets are not here: a path nobody registered loads a blank placeholder named after its last part.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        static readonly List<string> s_Order = new List<string>();
        static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        // Host side: put a real object at a path (e.g. "Icons/empty", "BombEffect/Fire").
        public static void HostRegister(string path, Object obj)
        {
            path = Normalize(path);
            if (!s_Registered.ContainsKey(path)) s_Order.Add(path);
            s_Registered[path] = obj;
        }

        static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            Object obj;
            if (s_Registered.TryGetValue(path, out obj) && obj != null)
            {
                if (systemTypeInstance.IsInstanceOfType(obj)) return obj;
                GameObject go = obj as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
                    return go.GetComponent(systemTypeInstance);
                return null;
            }

            string key = systemTypeInstance.FullName + ":" + path;
            if (s_Placeholders.TryGetValue(key, out obj) && obj != null) return obj;
            obj = Placeholder(path, systemTypeInstance);
            s_Placeholders[key] = obj;
            return obj;
        }

        // Everything registered in the folder (and below it); the folder of a missing asset set is empty.
        public static Object[] LoadAll(string path)
        {
            string folder = Normalize(path);
            string prefix = folder.Length == 0 ? "" : folder + "/";
            List<Object> found = new List<Object>();
            foreach (string p in s_Order)
            {
                Object obj = s_Registered[p];
                if (p.StartsWith(prefix, StringComparison.Ordinal) && obj != null) found.Add(obj);
            }
            return found.ToArray();
        }

        static Object Placeholder(string path, Type type)
        {
            string name = path;
            int slash = name.LastIndexOf('/');
            if (slash >= 0) name = name.Substring(slash + 1);

            Object obj;
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                // A template outside the scene (as a prefab is): no callbacks run on it and no Find
                // sees it; Instantiate makes live copies.
                GameObject go = new GameObject(name, true);
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                Component c = go.GetComponent(type);
                return c != null ? c : go.AddComponent(type);
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
                obj = new Texture2D(2, 2);
            else if (type.IsAbstract)
                return null;
            else
                obj = (Object)Activator.CreateInstance(type, true);
            obj.name = name;
            return obj;
        }
    }

    // Only a field type in the scripts.
    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
