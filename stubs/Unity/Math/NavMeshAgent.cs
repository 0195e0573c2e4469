// Stand-in for Unity's navigation: NavMeshAgent walks straight at its speed toward its destination (no mesh), moved by the physics step.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2,
    }

    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return m_Corners; } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; set; }

        public Vector3 destination
        {
            get { return hasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            hasPath = true;
            // Always true, with hasPath set at once; Unity's agent fails off a NavMesh and may
            // leave the path pending.
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            // Always a complete straight two-corner path; Unity's routes along the NavMesh and can
            // return false or a partial path.
            path.m_Corners = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }



        internal void Advance(float dt)
        {
            if (!hasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            Transform t = transform;
            Vector3 toTarget = m_Destination - t.position;
            // it walks until it is inside its stopping distance (its last step may go on toward the destination)
            float distance = toTarget.magnitude;
            if (distance == 0f || distance < stoppingDistance)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 dir = toTarget / distance;
            float step = Math.Min(speed * dt, distance);
            velocity = dir * speed;
            if (updatePosition) t.position += dir * step;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1E-06f)
                t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }
}
