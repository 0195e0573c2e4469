// Stand-in for Unity's physics: Collider kinds with world-space bounds (AABB) from their transform.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // the shape in local space as a box; world bounds follow position, rotation and lossyScale
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 e = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
                Quaternion q = t.rotation;
                Vector3 r = q * new Vector3(e.x, 0f, 0f), u = q * new Vector3(0f, e.y, 0f), f = q * new Vector3(0f, 0f, e.z);
                Vector3 ext = new Vector3(
                    Math.Abs(r.x) + Math.Abs(u.x) + Math.Abs(f.x),
                    Math.Abs(r.y) + Math.Abs(u.y) + Math.Abs(f.y),
                    Math.Abs(r.z) + Math.Abs(u.z) + Math.Abs(f.z));
                return new Bounds(t.TransformPoint(LocalCenter), ext * 2f);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }


        // a ray starting inside the shape does not hit it (as in Unity)
        internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            Bounds b = bounds;
            if (b.Contains(ray.origin) || !b.IntersectRay(ray, out distance))
            {
                distance = 0f;
                return false;
            }
            Vector3 p = ray.GetPoint(distance) - b.center, e = b.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float k = e[i] > 0f ? Math.Abs(p[i]) / e[i] : 1f;
                if (k > best) { best = k; axis = i; }
            }
            normal[axis] = p[axis] >= 0f ? 1f : -1f;
            return true;
        }

        internal virtual float SqrDistance(Vector3 point) { return bounds.SqrDistance(point); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override float SqrDistance(Vector3 point)
        {
            float d = Math.Max(0f, (point - WorldCenter).magnitude - WorldRadius);
            return d * d;
        }

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
            if (c <= 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            if (distance < 0f) return false;
            normal = (ray.GetPoint(distance) - WorldCenter).normalized;
            return true;
        }
    }

    /// <summary>
    /// For bounds and ray tests the capsule is treated as its bounding box, not as a rounded shape
    /// as in Unity.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize
        {
            get
            {
                Vector3 s = Vector3.one * (radius * 2f);
                s[direction] = Math.Max(height, radius * 2f);
                return s;
            }
        }
    }

    /// <summary>
    /// With no overrides, the mesh is ignored and the collider acts as a unit box scaled by the
    /// transform, unlike Unity, which uses the assigned mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
    }
}
