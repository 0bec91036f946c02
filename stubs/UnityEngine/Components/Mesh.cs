// Part of the engine's stand-in (UnityEngine): Mesh (a data holder: the arrays are kept, nothing is
// drawn), CombineInstance and MeshFilter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Bounds m_Bounds;
        // The MeshFilter whose own copy this is (see MeshFilter.mesh).
        [NonSerialized] internal MeshFilter m_Owner;

        public Mesh() { }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.m_Vertices = (Vector3[])m_Vertices.Clone();
            m.m_Normals = (Vector3[])m_Normals.Clone();
            m.m_UV = (Vector2[])m_UV.Clone();
            m.m_Colors = (Color[])m_Colors.Clone();
            m.m_Triangles = (int[])m_Triangles.Clone();
            m.m_Bounds = m_Bounds;
            return m;
        }

        // As in the engine, the getters hand out copies and the setters take copies.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            // With its default 16-bit index format, Unity refuses more than 65535 vertices, but
            // this stub keeps any count.
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { if (Fits(value, "normals")) m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { if (Fits(value, "uv")) m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { if (Fits(value, "colors")) m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = value == null ? new int[0] : value;
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                {
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                // Assigning triangles in Unity also recalculates the bounds; here the bounds are
                // left as they were, so they change only through vertices, bounds, Clear,
                // RecalculateBounds and CombineMeshes.
                m_Triangles = (int[])t.Clone();
            }
        }

        // A per-vertex array must match the vertex count (or be empty); otherwise the engine refuses it.
        bool Fits(Array value, string what)
        {
            if (value == null || value.Length == 0 || value.Length == m_Vertices.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            m_Bounds = b;
        }

        // Area-weighted face normals summed at each vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        // Concatenates the meshes, each moved by its CombineInstance.transform (a CombineInstance
        // whose transform was never set has the zero matrix, which puts all its vertices at the
        // origin, as the engine does).
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector3> n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<Color> col = new List<Color>();
            List<int> tri = new List<int>();
            bool allNormals = true, allUV = true, allColors = true;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                Mesh m = ci.mesh;
                int baseIndex = v.Count;
                foreach (Vector3 p in m.m_Vertices)
                    v.Add(ci.transform.MultiplyPoint3x4(p));
                allNormals &= m.m_Normals.Length == m.m_Vertices.Length;
                allUV &= m.m_UV.Length == m.m_Vertices.Length;
                allColors &= m.m_Colors.Length == m.m_Vertices.Length;
                foreach (Vector3 p in m.m_Normals)
                    n.Add(ci.transform.MultiplyVector(p).normalized);
                uv.AddRange(m.m_UV);
                col.AddRange(m.m_Colors);
                foreach (int i in m.m_Triangles) tri.Add(baseIndex + i);
            }
            Clear();
            m_Vertices = v.ToArray();
            m_Normals = allNormals ? n.ToArray() : new Vector3[0];
            m_UV = allUV ? uv.ToArray() : new Vector2[0];
            m_Colors = allColors ? col.ToArray() : new Color[0];
            m_Triangles = tri.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // The first read makes this filter's own copy of the shared mesh (a new empty mesh when there
        // is none), which from then on is also its sharedMesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || m_Mesh.m_Owner != this)
                {
                    Mesh copy = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                    if (m_Mesh != null) copy.name = m_Mesh.name + " Instance";
                    copy.m_Owner = this;
                    m_Mesh = copy;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null) value.m_Owner = this;
            }
        }
    }
}
