// Stand-in for Unity's physics: CharacterController (Move shifts the transform and stands it on colliders it sinks into).
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float stepOffset { get; set; } = 0.3f;
        public bool detectCollisions { get; set; } = true;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f); } }


        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 start = t.position;
            // The controller jumps straight to the target and is then pushed out of each box it
            // overlaps, unlike Unity, which sweeps a capsule along the motion and stops at what it
            // hits.
            t.position = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            if (enabled)
            {
                foreach (Collider other in PhysicsWorld.Colliders())
                {
                    if (other == this || other.isTrigger || other.transform.IsChildOf(t) || t.IsChildOf(other.transform)) continue;
                    Bounds me = bounds, ob = other.bounds;
                    if (!me.Intersects(ob)) continue;
                    Vector3 lo = Vector3.Max(me.min, ob.min), hi = Vector3.Min(me.max, ob.max);
                    // out along the shallowest overlap; a tie goes up, so a controller sunk into a floor stands on it
                    int axis = 1;
                    foreach (int k in new[] { 0, 2 }) if (hi[k] - lo[k] < hi[axis] - lo[axis]) axis = k;
                    // a low ledge is stepped onto rather than blocking
                    if (axis != 1 && ob.max.y - me.min.y <= stepOffset) axis = 1;
                    float sign = axis == 1 ? (me.center.y >= ob.center.y ? 1f : -1f) : (me.center[axis] >= ob.center[axis] ? 1f : -1f);
                    float depth = sign > 0f ? ob.max[axis] - me.min[axis] : me.max[axis] - ob.min[axis];
                    var push = Vector3.zero;
                    push[axis] = sign * Math.Max(0f, depth);
                    t.position += push;
                    flags |= axis != 1 ? CollisionFlags.Sides : sign > 0f ? CollisionFlags.Below : CollisionFlags.Above;
                }
            }
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (t.position - start) / dt : Vector3.zero;
            return flags;
        }
    }
}
