// Stand-in for the A* Pathfinding Project (Pathfinding): the agent that walks its object along a grid path to
// its destination at its speed, turning to face where it goes, and the component that keeps its destination
// on a target. A new destination is searched at once when the agent has no path left to walk, else at most
// every half second; the walk ends exactly on the destination.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class AILerp : MonoBehaviour
    {
        const float RepathRate = .5f;
        const float TurnSpeed = 720f;

        public float speed = 3f;
        public bool enableRotation = true;

        Vector3 target = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        readonly List<Vector3> corners = new List<Vector3>();
        bool hasPath;
        Vector3 pathTarget;
        float lastRepath = float.NegativeInfinity;

        // Infinite (no destination) until set.
        public Vector3 destination
        {
            get => target;
            set => target = value;
        }

        public bool isStopped { get; set; }

        public Vector3 velocity { get; private set; }

        public bool reachedDestination => hasPath && corners.Count == 0 && pathTarget == target;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        void OnDisable()
        {
            hasPath = false;
            corners.Clear();
            velocity = Vector3.zero;
        }

        void Update()
        {
            velocity = Vector3.zero;
            if (!float.IsFinite(target.x) || !float.IsFinite(target.y) || !float.IsFinite(target.z)) return;
            bool stale = !hasPath || pathTarget != target;
            if (stale && ((hasPath && corners.Count == 0) || Time.time - lastRepath >= RepathRate)) Repath();
            if (!isStopped && Time.deltaTime > 0f) Walk(speed * Time.deltaTime);
        }

        void Repath()
        {
            lastRepath = Time.time;
            pathTarget = target;
            corners.Clear();
            var path = AstarPath.FindPath(transform.position, target);
            hasPath = !path.error;
            if (!hasPath) return;
            // The agent already stands in the first node, so it heads for the next one.
            for (int i = 1; i < path.path.Count; i++) corners.Add((Vector3)path.path[i].position);
            corners.Add(target);
        }

        void Walk(float distance)
        {
            var start = transform.position;
            var position = start;
            while (distance > 0f && corners.Count > 0)
            {
                var next = corners[0];
                float toNext = Vector3.Distance(position, next);
                if (toNext <= distance)
                {
                    position = next;
                    distance -= toNext;
                    corners.RemoveAt(0);
                }
                else
                {
                    position += (next - position) * (distance / toNext);
                    distance = 0f;
                }
            }
            if (position == start) return;
            transform.position = position;
            velocity = (position - start) / Time.deltaTime;
            var flat = new Vector3(position.x - start.x, 0f, position.z - start.z);
            if (enableRotation && flat.sqrMagnitude > 0f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat),
                    TurnSpeed * Time.deltaTime);
        }
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
        AILerp agent;

        void OnEnable() => agent = GetComponent<AILerp>();

        void Update()
        {
            if (target != null && agent != null) agent.destination = target.position;
        }
    }
}
