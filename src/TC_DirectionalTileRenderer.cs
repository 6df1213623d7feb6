/*
 * On destroy with useEffect or forceUseEffect, advances the state animation and calls endCallback
 * after destroyDuration; otherwise calls it immediately.
 */
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using System;
using UnityEngine;

public class TC_DirectionalTileRenderer : TC_TileView
{

    protected GameObject particlesEffect = null;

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
