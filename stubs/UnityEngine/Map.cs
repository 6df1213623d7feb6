// Part of the Unity engine stand-in: what the Map's scripts need beyond the core files.

namespace UnityEngine
{
    internal static partial class Engine
    {
        /// <summary>A behaviour enabled after its Awake gets its Start before its first Update, as in Unity.</summary>
        internal static void QueueStart(Behaviour b)
        {
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
        }
    }
}
