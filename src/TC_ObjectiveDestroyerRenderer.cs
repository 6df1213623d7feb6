/*
 * Destroys the view like TC_DirectionalTileRenderer: with useEffect or forceUseEffect it advances
 * the state animation and calls endCallback after destroyDuration, otherwise it calls endCallback
 * immediately.
 */
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using System;

public class TC_ObjectiveDestroyerRenderer : TC_TileView
{
    public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
    {
        if (useEffect || forceUseEffect)
        {
            AdvanceStateAnim();

            this.DoAfterSeconds(destroyDuration, () => {
                endCallback.SafeInvoke(this);
            });
        }
        else
        {
            endCallback.SafeInvoke(this);
        }
    }
}
