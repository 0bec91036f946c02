// Part of the engine's stand-in (UnityEngine): colliders and Rigidbody as data holders (there is no
// physics simulation); a collider's bounds are its shape's world box.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>
        /// In Unity a disabled collider, or one on an inactive object, gives an empty box; here the
        /// shape's box is given whatever the enabled flag and the object's state.
        /// </summary>
        public Bounds bounds { get { return ShapeBounds(); } }

        internal virtual Bounds ShapeBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The axis-aligned world box around a local box (center, size) under a transform.
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                b.Encapsulate(t.TransformPoint(center + corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds ShapeBounds() { return WorldBox(transform, m_Center, m_Size); }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Bounds ShapeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        bool m_MeshSet;

        public Mesh sharedMesh
        {
            get
            {
                // Added to an object, it takes that object's mesh, as the engine does.
                if (!m_MeshSet)
                {
                    MeshFilter f = GetComponent<MeshFilter>();
                    if (f != null) m_Mesh = f.sharedMesh;
                    m_MeshSet = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_MeshSet = true; }
        }

        internal override Bounds ShapeBounds()
        {
            Mesh m = sharedMesh;
            if (m == null) return base.ShapeBounds();
            return WorldBox(transform, m.bounds.center, m.bounds.size);
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_UseGravity = true;

        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
    }
}
