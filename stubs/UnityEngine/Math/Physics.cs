// Stand-ins for the engine's physics queries: there is no physics simulation here. A ray query answers
// the one collider that the host puts under the pointer (HostSetHit) while it is set (a touch on it);
// otherwise a ray hits the world box (bounds) of the enabled colliders on active objects. RaycastAll,
// Linecast and OverlapSphere hit nothing. RaycastHit and LayerMask are plain values.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RaycastHit
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        int m_FaceID;
        float m_Distance;
        Vector2 m_UV;
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, int faceId, float distance)
        {
            m_Point = point;
            m_Normal = Vector3.zero;
            m_FaceID = faceId;
            m_Distance = distance;
            m_UV = Vector2.zero;
            m_Collider = collider;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public int triangleIndex { get { return m_FaceID; } }
        public Vector2 textureCoord { get { return m_UV; } }
        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// Always the collider's transform in this stub; Unity gives the transform of the
        /// collider's attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct LayerMask
    {
        int m_Mask;

        // The engine's built-in layers; the game's own layer names come from its project settings, absent here.
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            Collider c = s_HostCollider;
            if (c != null)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy)
                    return false;
                // This hit ignores direction, maxDistance and layerMask, and reports the
                // collider's position as the point with a zero normal; Unity reports where the ray
                // meets the collider's surface, with that surface's normal.
                hitInfo = new RaycastHit(c, c.transform.position, s_HostTriangle, Vector3.Distance(origin, c.transform.position));
                return true;
            }
            // the nearest collider box the ray enters (or starts in) within maxDistance
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
                return false;
            float best = maxDistance;
            foreach (GameObject go in EngineHost.AllGameObjects())
            {
                if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0)
                    continue;
                foreach (Collider box in go.GetComponents<Collider>())
                {
                    float enter;
                    // This stub tests the collider's world box rather than its shape, and a ray
                    // that starts inside the box hits it at distance 0; Unity tests the actual
                    // collider shape and does not report colliders that contain the ray's origin.
                    if (box == null || !box.enabled || !Enters(box.bounds, origin, dir, out enter) || enter > best)
                        continue;
                    best = enter;
                    hitInfo = new RaycastHit(box, origin + dir * enter, 0, enter);
                }
            }
            return hitInfo.collider != null;
        }

        // Slab test of a ray against a box: the distance at which it enters (0 when it starts inside).
        static bool Enters(Bounds b, Vector3 o, Vector3 d, out float enter)
        {
            float near = 0f, far = float.MaxValue;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            enter = near;
            return near <= far;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // Host side: the collider under the pointer and the triangle of it that is touched (null: none).
        static Collider s_HostCollider;
        static int s_HostTriangle;

        public static void HostSetHit(Collider collider, int triangleIndex)
        {
            s_HostCollider = collider;
            s_HostTriangle = triangleIndex;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Unity returns every collider the ray crosses within maxDistance; this stub returns
            // an empty array whatever the scene holds.
            return new RaycastHit[0];
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return new RaycastHit[0];
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return new Collider[0];
        }
    }
}
