// Stand-in for Unity's physics: Rigidbody, integrated each fixed step by Physics (gravity, forces, drag, constraints).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2,
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126,
    }

    public class Rigidbody : Component
    {
        // velocity changes waiting for the next physics step
        private Vector3 pendingVelocity;
        private Vector3 pendingAngular;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }



        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            pendingVelocity += Change(force, mode);
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }

        // inertia taken as the mass on every axis
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            pendingAngular += Change(torque, mode);
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 target = transform.position;
            Collider c = GetComponentInChildren<Collider>();
            if (c != null) target = c.ClosestPointOnBounds(center);
            Vector3 d = target - center;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = dist > 1E-05f ? d / dist : Vector3.up;
            AddForce(dir * (explosionForce * k), mode);
        }


        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            // The lever arm runs from the transform position here, while Unity measures it from
            // the body's world center of mass, so the torque differs whenever the two points
            // differ.
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        private Vector3 Change(Vector3 v, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / m;
                default: return v;
            }
        }

        internal void Integrate(float dt)
        {
            Vector3 v = velocity + pendingVelocity, w = angularVelocity + pendingAngular;
            pendingVelocity = Vector3.zero;
            pendingAngular = Vector3.zero;
            if (isKinematic) return;
            if (useGravity) v += Physics.gravity * dt;
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - angularDrag * dt);
            w = Vector3.ClampMagnitude(w, 7f);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            velocity = v;
            angularVelocity = w;
            Transform t = transform;
            if (v.sqrMagnitude > 0f) t.position += v * dt;
            float speed = w.magnitude;
            if (speed > 1E-06f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
        }
    }
}
