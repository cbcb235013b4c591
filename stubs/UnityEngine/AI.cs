// Stand-in for Unity's navigation (UnityEngine.AI) and the NavMesh components: an agent walks straight to its
// destination at its speed, and every path is complete. Nothing is baked.
using UnityEngine;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public sealed class NavMeshAgent : Behaviour
    {
        internal float speed = 3.5f;
        Vector3 next;
        Vector3? destination;

        public float radius { get; set; } = 0.5f;
        bool synced = true;

        /// <summary>While set, the agent's position follows its transform; when turned off it keeps the last one.</summary>
        public bool updatePosition
        {
            get => synced;
            set
            {
                if (synced && !value && isActiveAndEnabled)
                {
                    next = transform.position;
                }
                synced = value;
            }
        }

        public bool updateRotation { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        /// <summary>
        /// True whenever the agent is active and enabled in this stub; Unity's is true only while
        /// the agent stands on a baked NavMesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath => destination.HasValue;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public Vector3 velocity { get; private set; }
        public float remainingDistance => destination.HasValue ? Vector3.Distance(next, destination.Value) : 0f;

        public Vector3 nextPosition
        {
            get => next;
            set => next = value;
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        /// <summary>
        /// Always returns true here; Unity's Warp returns false when no NavMesh lies near the
        /// position.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            next = newPosition;
            transform.position = newPosition;
            destination = null;
            velocity = Vector3.zero;
            return true;
        }

        internal override void EngineEnable()
        {
            next = transform.position;
        }

        internal override void EngineFrame()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (updatePosition)
            {
                next = transform.position;
            }
            if (!destination.HasValue)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 to = destination.Value - next;
            to.y = 0f;
            if (to.magnitude < 0.01f)
            {
                destination = null;
                velocity = Vector3.zero;
                return;
            }
            velocity = to.normalized * speed;
            next = Vector3.MoveTowards(next, new Vector3(destination.Value.x, next.y, destination.Value.z), speed * Time.deltaTime);
            if (updatePosition)
            {
                transform.position = next;
            }
            if (updateRotation)
            {
                transform.rotation = Quaternion.LookRotation(to);
            }
        }
    }
}

namespace UnityEngine
{
    public sealed class NavMeshSurface : Behaviour
    {
    }

    public sealed class NavMeshSourceTag : MonoBehaviour
    {
    }

    public sealed class LocalNavMeshBuilder : MonoBehaviour
    {
    }
}
