using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using UnityEngine;

/// <summary>
/// The game's element view: it knows the sprite the objective display shows for its element,
/// and a copy of it can fly to that display.
/// </summary>
public class TC_View : View
{
    public Sprite thumbnail;

    public void KillShockwave()
    {
        if (shockWaveTween != null)
        {
            shockWaveTween.Kill();
            shockWaveTween = null;
        }
    }

    /// <summary>Made ready to fly as a copy: no animation or shockwave runs on it, and it sits upright on its pivot.</summary>
    public virtual void PrepareForFlyToObjective()
    {
        KillShockwave();
        if (animator != null)
        {
            animator.enabled = false;
        }
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }
}
