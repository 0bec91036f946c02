// Part of the engine's stand-in (UnityEngine): Renderer and its kinds (MeshRenderer,
// SkinnedMeshRenderer, TrailRenderer, LineRenderer) as data holders; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        // Unlike a Behaviour's, a renderer's enabled flag only says whether it draws.
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Nothing is culled: an enabled renderer on an active object counts as seen.
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        // The first read makes this renderer's own copy of its shared material (of a default one
        // when it has none), which from then on is also its sharedMaterial.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = Own(m_Materials[0]);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        Material Own(Material m)
        {
            if (m != null && m.m_Owner == this) return m;
            Material copy = m != null ? new Material(m) : new Material();
            copy.name = (m != null ? m.name : "Default-Material") + " (Instance)";
            copy.m_Owner = this;
            return copy;
        }

        // The world box of the mesh this object draws (an empty box at the object without one).
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                return Collider.WorldBox(transform, m.bounds.center, m.bounds.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        // No trail points are kept, so there is nothing to clear.
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }
}
