using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds the tuning values for the flight into the crate. middlePoint and upRandom are read
/// wherever FlyToBox is defined.
/// </summary>
public class TC_TileWineBottleRenderer : TC_TileView {

    public Animator rendererAnimator;
    public AnimationCurve flyMovementEase;

    [Header("Fly animation parameters")]
    public float flyAnimationTime = 1f;
    public float middlePoint = 0.5f;
    public Vector2 upRandom = new Vector2(-1f, 1f);
    

}
