// Stand-in for Unity's physics: queries against enabled colliders' world bounds; a plain step on EngineLoop.FixedStepped moves bodies and agents and sends collision/trigger messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;

        public Vector3 point { get { return m_Point; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts;

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody b = rigidbody; return b != null ? b.transform : m_Collider.transform; } }
        public GameObject gameObject { get { Rigidbody b = rigidbody; return b != null ? b.gameObject : m_Collider.gameObject; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.FixedStepped += PhysicsWorld.Step;
        }

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Cast(new Ray(start, d), 0f, d.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        /// <summary>
        /// Unity's version takes a third argument that can turn the ignore off again; here a layer
        /// pair, once added, stays ignored for contacts.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            PhysicsWorld.ignoredLayers.Add((layer1, layer2));
            PhysicsWorld.ignoredLayers.Add((layer2, layer1));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            foreach (Collider c in PhysicsWorld.Colliders())
                if (Accepts(c, layerMask, queryTriggerInteraction) && c.SqrDistance(position) <= radius * radius)
                    found.Add(c);
            return found.ToArray();
        }

        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger)
            {
                bool hitTriggers = q == QueryTriggerInteraction.UseGlobal ? queriesHitTriggers : q == QueryTriggerInteraction.Collide;
                if (!hitTriggers) return false;
            }
            return true;
        }

        private static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            List<RaycastHit> hits = CastAll(ray, radius, maxDistance, layerMask, q);
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            return true;
        }

        // hits sorted nearest first; a sphere cast is a ray against bounds grown by the radius
        private static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in PhysicsWorld.Colliders())
            {
                if (!Accepts(c, layerMask, q)) continue;
                float distance;
                Vector3 normal;
                bool hit;
                if (radius > 0f)
                {
                    Bounds b = c.bounds;
                    b.Expand(radius * 2f);
                    hit = b.IntersectRay(ray, out distance) && !b.Contains(ray.origin);
                    Vector3 p = hit ? ray.GetPoint(distance) : Vector3.zero;
                    normal = hit ? (p - c.bounds.ClosestPoint(p)).normalized : Vector3.zero;
                }
                else
                {
                    hit = c.IntersectRay(ray, out distance, out normal);
                }
                if (hit && distance <= maxDistance) hits.Add(MakeHit(c, ray, distance, normal));
            }
            // Unity's RaycastAll returns its hits in no set order; here they come nearest first,
            // and Cast relies on that to report the closest hit.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        internal static RaycastHit MakeHit(Collider c, Ray ray, float distance, Vector3 normal)
        {
            var hit = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance };
            hit.m_Collider = c;
            return hit;
        }
    }

    // the plain simulation behind Physics: one step per EngineLoop fixed step
    internal static class PhysicsWorld
    {
        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b)
            {
                return (ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2))
                    || (ReferenceEquals(a.Item1, b.Item2) && ReferenceEquals(a.Item2, b.Item1));
            }

            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());
        // the project's layer collision matrix: pairs of layers that pass through each other
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        private static readonly Dictionary<(Type, string), MethodInfo> handlers = new Dictionary<(Type, string), MethodInfo>();

        // colliders of live, active objects that are enabled
        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                    list.Add(c);
            return list;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime * Time.timeScale;
            if (dt <= 0f) return;

            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (body != null && body.gameObject.activeInHierarchy) body.Integrate(dt);
            foreach (AI.NavMeshAgent agent in Object.FindObjectsOfType<AI.NavMeshAgent>())
                if (agent != null && agent.isActiveAndEnabled) agent.Advance(dt);

            List<Collider> all = Colliders();
            int n = all.Count;
            var bodies = new Rigidbody[n];
            var moving = new bool[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = all[i].attachedRigidbody;
                var cc = all[i] as CharacterController;
                moving[i] = bodies[i] != null || (cc != null && cc.detectCollisions);
            }

            var now = new HashSet<(Collider, Collider)>(touching.Comparer);
            var messages = new List<Action>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (!moving[i] && !moving[j]) continue;
                    Collider a = all[i], b = all[j];
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    // Any parent and child pair is skipped, even when each has its own Rigidbody,
                    // whereas Unity lets such separate bodies collide.
                    if (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform)) continue;
                    if (ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynamicA = bodies[i] != null && !bodies[i].isKinematic, dynamicB = bodies[j] != null && !bodies[j].isKinematic;
                    if (!trigger && !dynamicA && !dynamicB) continue;
                    if (!Touches(a, b)) continue;

                    var pair = (a, b);
                    now.Add(pair);
                    bool entered = !touching.Contains(pair);
                    if (trigger)
                    {
                        string name = entered ? "OnTriggerEnter" : "OnTriggerStay";
                        messages.Add(() => { Send(a, name, b); Send(b, name, a); });
                        continue;
                    }
                    Collision forA = MakeCollision(a, b, bodies[i], bodies[j]), forB = MakeCollision(b, a, bodies[j], bodies[i]);
                    Separate(a, b, dynamicA ? bodies[i] : null, dynamicB ? bodies[j] : null);
                    string message = entered ? "OnCollisionEnter" : "OnCollisionStay";
                    messages.Add(() => { Send(a, message, forA); Send(b, message, forB); });
                }
            }

            foreach (var pair in touching)
            {
                if (now.Contains(pair)) continue;
                Collider a = pair.Item1, b = pair.Item2;
                // a destroyed or switched off collider leaves without a message, as in Unity
                if (a == null || b == null || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                if (a.isTrigger || b.isTrigger)
                    messages.Add(() => { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); });
                else
                    messages.Add(() => { Send(a, "OnCollisionExit", MakeCollision(a, b, a.attachedRigidbody, b.attachedRigidbody)); Send(b, "OnCollisionExit", MakeCollision(b, a, b.attachedRigidbody, a.attachedRigidbody)); });
            }
            touching = now;
            foreach (Action m in messages) m();
        }

        private static bool Touches(Collider a, Collider b)
        {
            var sa = a as SphereCollider;
            if (sa != null) { float r = sa.WorldRadius; return b.SqrDistance(sa.WorldCenter) <= r * r; }
            var sb = b as SphereCollider;
            if (sb != null) { float r = sb.WorldRadius; return a.SqrDistance(sb.WorldCenter) <= r * r; }
            // Contacts other than with a sphere are judged by overlapping world bounds, not by the
            // exact shapes that Unity's physics tests.
            return a.bounds.Intersects(b.bounds);
        }

        private static Collision MakeCollision(Collider self, Collider other, Rigidbody selfBody, Rigidbody otherBody)
        {
            Vector3 vs = selfBody != null ? selfBody.velocity : Vector3.zero, vo = otherBody != null ? otherBody.velocity : Vector3.zero;
            // The single contact is the point of the other collider's bounds nearest this
            // collider's bounds centre; Unity reports the real contact points of the touch.
            var contact = new ContactPoint { m_Point = other.bounds.ClosestPoint(self.bounds.center) };
            return new Collision { m_Collider = other, m_RelativeVelocity = vs - vo, m_Contacts = new[] { contact } };
        }

        // pushes the moving body (or both) out along the axis of least overlap, stops motion into the other, damps sliding
        private static void Separate(Collider a, Collider b, Rigidbody bodyA, Rigidbody bodyB)
        {
            if (bodyA == null && bodyB == null) return;
            Bounds ba = a.bounds, bb = b.bounds;
            Vector3 lo = Vector3.Max(ba.min, bb.min), hi = Vector3.Min(ba.max, bb.max);
            int axis = 0;
            for (int k = 1; k < 3; k++) if (hi[k] - lo[k] < hi[axis] - lo[axis]) axis = k;
            // Overlap is undone in one move along a single world axis, with no bounce, where
            // Unity's solver works along the contact normal and uses the colliders' physics
            // materials.
            float depth = Math.Max(0f, hi[axis] - lo[axis]);
            var n = Vector3.zero;
            n[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
            float share = bodyA != null && bodyB != null ? 0.5f : 1f;
            if (bodyA != null) Push(bodyA, n, depth * share);
            if (bodyB != null) Push(bodyB, -n, depth * share);
        }

        private static void Push(Rigidbody body, Vector3 n, float depth)
        {
            body.transform.position += n * depth;
            Vector3 v = body.velocity;
            float into = Vector3.Dot(v, n);
            if (into < 0f) v -= n * into;
            Vector3 along = v - n * Vector3.Dot(v, n);
            // Sliding loses a fixed tenth of its speed, and spin a fixed tenth, on every step of
            // contact, in place of the friction Unity takes from physics materials.
            body.velocity = v - along * 0.1f;
            body.angularVelocity *= 0.9f;
        }

        // Unity's message rule: a method of that name with no parameter or one taking the argument, on every script of the object
        private static void Send(Collider target, string name, object arg)
        {
            if (target == null) return;
            GameObject go = target.gameObject;
            Deliver(go, name, arg);
            Rigidbody body = target.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, go)) Deliver(body.gameObject, name, arg);
        }

        private static void Deliver(GameObject go, string name, object arg)
        {
            if (go == null) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                MethodInfo m = Handler(mb.GetType(), name, arg.GetType());
                if (m == null) continue;
                try
                {
                    m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static MethodInfo Handler(Type type, string name, Type argType)
        {
            lock (handlers)
            {
                MethodInfo found;
                if (handlers.TryGetValue((type, name), out found)) return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name) continue;
                        ParameterInfo[] p = m.GetParameters();
                        if (p.Length == 0 || (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(argType))) { found = m; break; }
                    }
                }
                handlers[(type, name)] = found;
                return found;
            }
        }
    }
}
