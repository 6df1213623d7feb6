using UnityEngine;
using System;

/// <summary>
/// PowerUp Hammer animation events.
/// </summary>
public class PowerUpHammerAnimationEvents : MonoBehaviour
{
    /// <summary>
    /// The on power up hammer event hit.
    /// </summary>
    public static event Action OnPowerUpHammerEventHit;

    /// <summary>
    /// The on power up hammer event destroy tile.
    /// </summary>
    public static event Action OnPowerUpHammerEventDestroyTile;

    /// <summary>
    /// The on power up hammer event finish hit animation.
    /// </summary>
    public static event Action OnPowerUpHammerEventFinishHitAnimation;

    /// <summary>
    /// Event hammer start hit target gameobject animation.
    /// </summary>
    public void EventHammerHitTarget()
    {
        // Invoked by name from an animation event on the hammer clip, so renaming this method
        // breaks the clip's event silently.
        OnPowerUpHammerEventHit.SafeInvoke();
    }

    /// <summary>
    /// Event hammer destroy hitted tile.
    /// </summary>
    public void EventHammerDestroyHittedTile()
    {
        // Fires at the frame the clip marks for removing the tile, which can differ from the hit
        // frame above.
        OnPowerUpHammerEventDestroyTile.SafeInvoke();
    }

    /// <summary>
    /// Event (animation event receiver method name) hammer finish hit animation.
    /// </summary>
    public void EventHammerFinishHitAnimation()
    {
        // Raised when the hit clip ends; listeners are static, so they hear every hammer instance.
        OnPowerUpHammerEventFinishHitAnimation.SafeInvoke();
    }
}
