// The Unity stand-in: navigation for the game's scripts. The plane y = 0 is all walkable; an agent walks
// straight to its destination at its speed, facing its way.
using UnityStandIn;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Any point within maxDistance above or below the plane y = 0 counts as on the mesh,
            // unlike Unity, which samples the baked NavMesh.
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z), distance = Mathf.Abs(sourcePosition.y) };
            hit.hit = hit.distance <= maxDistance;
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;

        float currentSpeed;
        Vector3 m_Velocity;

        public bool hasPath { get; private set; }
        Vector3 destination;

        public Vector3 velocity
        {
            get => m_Velocity;
            set { m_Velocity = value; currentSpeed = value.magnitude; }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, 0, target.z);
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal override bool Ticks => true;

        internal override void EngineTick()
        {
            float dt = Host.FrameTime;
            Vector3 pos = transform.position;
            pos.y = 0;
            Vector3 to = hasPath ? destination - pos : Vector3.zero;
            if (!hasPath || to.magnitude <= 0.05f)
            {
                hasPath = false;
                velocity = Vector3.zero;
                transform.position = pos;
                return;
            }
            currentSpeed = Mathf.Min(speed, currentSpeed + acceleration * dt);
            float step = Mathf.Min(currentSpeed * dt, to.magnitude);
            m_Velocity = to.normalized * currentSpeed;
            transform.position = pos + to.normalized * step;
            // The agent faces its way at once, unlike Unity, which turns it at its angularSpeed.
            transform.rotation = Quaternion.LookRotation(to);
        }
    }
}
