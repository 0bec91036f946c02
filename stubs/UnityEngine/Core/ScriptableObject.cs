// Stand-in for UnityEngine.ScriptableObject (the engine's data asset base): made with
// CreateInstance, which runs its Awake and OnEnable as the engine does.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Plain construction with new gives a working object silently here. Unity warns that a
        /// ScriptableObject must be made with CreateInstance instead.
        /// </summary>
        public ScriptableObject()
        {
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string name in new string[] { "Awake", "OnEnable" })
            {
                MethodInfo m = null;
                for (Type t = type; m == null && t != null && t != typeof(ScriptableObject); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null)
                    continue;
                try
                {
                    m.Invoke(so, null);
                }
                catch (Exception e)
                {
                    SceneState.LogException(e);
                }
            }
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
