/*
 * Bomb tile view that, when destroyed with its effect, advances its animation state and eases
 * forward on z before reporting completion.
 */
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using UnityEngine;

public class TC_BombTileRenderer : TC_TileView
{
    public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
    {
        if (useEffect || forceUseEffect)
        {
            AdvanceStateAnim();
            
            // Moves local z to 0.25 over 0.2 s. The callback waits for destroyDuration instead,
            // not for this tween.
            transform.DOLocalMoveZ(0.25f, 0.2f);
            this.DoAfterSeconds(destroyDuration,
                                () => { endCallback.SafeInvoke(this); });
        }
        else
        {
            endCallback.SafeInvoke(this);
        }
    }
}
