using DG.Tweening;
using UnityEngine;

/// <summary>
/// A bottle's view; FlyToBox flies it into the crate with these tuning values.
/// </summary>
public class TC_TileWineBottleRenderer : TC_TileView {

    public Animator rendererAnimator;
    public AnimationCurve flyMovementEase;

    [Header("Fly animation parameters")]
    public float flyAnimationTime = 1f;
    public float middlePoint = 0.5f;
    public Vector2 upRandom = new Vector2(-1f, 1f);

    /// <summary>
    /// Flies to target on an arc whose top is middlePoint of the way along, raised by a random
    /// height within upRandom; flyMovementEase shapes the pace. onDone runs on arrival.
    /// </summary>
    public void FlyToBox(Vector3 target, System.Action onDone)
    {
        Vector3 start = transform.position;
        Vector3 middle = Vector3.Lerp(start, target, middlePoint) + Vector3.up * Random.Range(upRandom.x, upRandom.y);
        DOTween.To(() => 0f, t =>
        {
            float k = flyMovementEase != null ? flyMovementEase.Evaluate(t) : t;
            transform.position = Vector3.Lerp(Vector3.Lerp(start, middle, k), Vector3.Lerp(middle, target, k), k);
        }, 1f, flyAnimationTime).OnComplete(() => onDone.SafeInvoke());
    }
}
