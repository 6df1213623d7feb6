using System.Linq;
using UnityEngine;

/// <summary>
/// Lets a character wander while the map is idle: after thinkTime seconds standing, it walks to a
/// point of interest of the map's areas. Disabled, it stops where it is.
/// </summary>
[RequireComponent(typeof(FreeWalk))]
public class FreeWill : MonoBehaviour
{
    public float thinkTime = 4f;

    private FreeWalk freeWalk;
    private float standing;

    void Awake()
    {
        freeWalk = GetComponent<FreeWalk>();
    }

    void OnDisable()
    {
        freeWalk.StopWalking();
    }

    void Update()
    {
        if (freeWalk.IsWalking)
        {
            return;
        }
        standing += Time.deltaTime;
        if (standing < thinkTime)
        {
            return;
        }
        standing = 0f;
        var points = SceneSingleton<MapFSM>.Instance.areaInfos.Values
            .Where(a => a.pointsOfInterest != null)
            .SelectMany(a => a.pointsOfInterest)
            .ToArray();
        if (points.Length > 0)
        {
            freeWalk.WalkTo(points[Random.Range(0, points.Length)].position);
        }
    }
}
