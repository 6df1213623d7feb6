// Stand-in for UnityEngine.AI: the whole world counts as walkable NavMesh, so a path is the straight
// line to its target and an agent walks it at its speed, once a frame (ticked by the engine's frame
// loop). Off-mesh links keep their flag; no path crosses one.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public sealed partial class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public partial struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static partial class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>Every point lies on the mesh, so the nearest mesh point is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public partial class OffMeshLink : Behaviour
    {
        public bool activated { get; set; } = true;
    }

    public partial struct OffMeshLinkData
    {
        public Vector3 endPos { get; internal set; }
    }

    public partial class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool hasPathFlag;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool updateRotation { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool isStopped { get; set; }
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public float remainingDistance => hasPathFlag ? Vector3.Distance(transform.position, target) : 0f;

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPathFlag = false;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.points = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path.status == NavMeshPathStatus.PathInvalid || path.points.Length == 0) return false;
            target = path.points[path.points.Length - 1];
            hasPathFlag = true;
            return true;
        }

        public void CompleteOffMeshLink() { }

        /// <summary>One frame of walking: towards the destination at speed, stopping within stoppingDistance.</summary>
        internal void Tick()
        {
            if (!isActiveAndEnabled || !hasPathFlag || isStopped || remainingDistance <= stoppingDistance) return;
            var from = transform.position;
            transform.position = Vector3.MoveTowards(from, target, speed * Time.deltaTime);
            var heading = transform.position - from;
            heading.y = 0;
            if (updateRotation && heading != Vector3.zero) transform.rotation = Quaternion.LookRotation(heading);
        }
    }
}
