using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// An effect that flies to a target and, unless kept alive, switches itself off there (back to its
/// pool).
/// </summary>
public class FlyingObject : MonoBehaviour
{
    public float flyTime = 0.6f;
    public Ease ease = Ease.InOutQuad;

    public void DoFlyAnimation(Transform _destination, Action _onDone, bool _keepAlive)
    {
        gameObject.SetActive(true);
        transform.DOMove(_destination.position, flyTime).SetEase(ease).OnComplete(() =>
        {
            if (!_keepAlive)
            {
                gameObject.SetActive(false);
            }
            _onDone.SafeInvoke();
        });
    }
}
