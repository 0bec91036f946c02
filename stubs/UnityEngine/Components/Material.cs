// Part of the engine's stand-in (UnityEngine): Material (named properties kept, nothing drawn) and
// Shader (Shader.Find gives a placeholder of that name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// Unity returns null for a name with no shader behind it, but here any non-null name gives
        /// a shader, and the same object each time for the same name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_Found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        // Named properties, kept in a list of immutable entries so a copy of the list is a copy of them.
        struct Property
        {
            public string name;
            public object value;
        }

        [SerializeField] Shader m_Shader;
        [SerializeField] List<Property> m_Properties = new List<Property>();
        [SerializeField] int m_RenderQueue = -1;
        // The Renderer whose own copy this is (see Renderer.material).
        [NonSerialized] internal Renderer m_Owner;

        internal Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            SetColor("_Color", Color.white);
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Properties = new List<Property>(source.m_Properties);
            m_RenderQueue = source.m_RenderQueue;
        }

        void Set(string name, object value)
        {
            for (int i = 0; i < m_Properties.Count; i++)
            {
                if (m_Properties[i].name == name)
                {
                    m_Properties[i] = new Property { name = name, value = value };
                    return;
                }
            }
            m_Properties.Add(new Property { name = name, value = value });
        }

        T Get<T>(string name, T missing)
        {
            foreach (Property p in m_Properties)
                if (p.name == name && p.value is T) return (T)p.value;
            return missing;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// When the queue is left at -1, Unity reports the shader's own queue; here it is always
        /// 2000.
        /// </summary>
        public int renderQueue { get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; } set { m_RenderQueue = value; } }

        public void SetColor(string name, Color value) { Set(name, value); }
        public Color GetColor(string name) { return Get(name, new Color(0f, 0f, 0f, 0f)); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetTexture(string name, Texture value) { Set(name, value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { Set(name + "_ST.offset", value); }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
    }
}
