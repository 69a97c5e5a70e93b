// Stand-in for the Unity engine: Physics.Raycast (hits only the object under the pointer), RaycastHit, colliders.
namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        // The only thing that can be hit is EngineLoop.PointerTarget, through an enabled collider of its own.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            GameObject g = EngineLoop.PointerTarget;
            if (g == null || !g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) return false;
            Collider hit = null;
            foreach (Collider c in g.GetComponents<Collider>()) if (c.enabled) { hit = c; break; }
            if (hit == null) return false;
            // The hit point is the object's pivot and the normal faces back along the ray, whereas
            // Unity reports the point on the collider's surface and that surface's normal.
            Vector3 p = g.transform.position;
            // The distance is taken to the pivot with no check that the pivot lies along the ray,
            // unlike Unity, which tests the ray against the collider's shape.
            float d = Vector3.Distance(ray.origin, p);
            if (d > maxDistance) return false;
            hitInfo = new RaycastHit { hitCollider = hit, point = p, distance = d, normal = -ray.direction };
            return true;
        }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Collider collider => hitCollider;
        public Transform transform => hitCollider != null ? hitCollider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        // World-space box; empty for a disabled collider, as in Unity.
        public Bounds bounds => enabled && gameObject.activeInHierarchy ? RenderMaths.ToWorld(LocalBounds(), transform.localToWorldMatrix) : new Bounds();
        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds() => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBounds() => new Bounds(center, Vector3.one * (2f * radius));
    }

    public class MeshCollider : Collider
    {
        Mesh mesh;
        // Unset, it takes the mesh of the object's MeshFilter.
        public Mesh sharedMesh
        {
            get { if (mesh == null) { MeshFilter f = GetComponent<MeshFilter>(); if (f != null) mesh = f.sharedMesh; } return mesh; }
            set => mesh = value;
        }
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
    }

    static class RenderMaths
    {
        internal static Bounds ToWorld(Bounds b, Matrix4x4 m)
        {
            Vector3 e = b.extents;
            Vector3 w = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(m.MultiplyPoint3x4(b.center), w * 2f);
        }

        internal static Bounds Enclose(Vector3[] points)
        {
            if (points.Length == 0) return new Bounds();
            Vector3 lo = points[0], hi = points[0];
            foreach (Vector3 p in points) { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }
}
