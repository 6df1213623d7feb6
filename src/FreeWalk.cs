using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A character walking about the map at its own speed.
/// </summary>
public class FreeWalk : MonoBehaviour
{
    public float speed = 1.5f;

    private Tween walk;

    public bool IsWalking
    {
        get { return walk != null; }
    }

    /// <summary>Puts the character on one of the starting points of the map's areas.</summary>
    public void FindInitialPosition()
    {
        var points = SceneSingleton<MapFSM>.Instance.areaInfos.Values
            .Where(a => a.startingPoints != null)
            .SelectMany(a => a.startingPoints)
            .ToArray();
        if (points.Length > 0)
        {
            StopWalking();
            transform.position = points[UnityEngine.Random.Range(0, points.Length)].position;
        }
    }

    public void WalkTo(Vector3 _position, Action _onArrived = null)
    {
        StopWalking();
        var time = Vector3.Distance(transform.position, _position) / speed;
        walk = transform.DOMove(_position, time).SetEase(Ease.Linear).OnComplete(() =>
        {
            walk = null;
            _onArrived.SafeInvoke();
        });
    }

    public void StopWalking()
    {
        if (walk != null)
        {
            walk.Kill();
            walk = null;
        }
    }
}
