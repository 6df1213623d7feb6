/*
 * View for the color bomb. When destroyed with its effect it shrinks and fades its sprite after a
 * delay, then reports completion after destroyDuration.
 */
using DG.Tweening;
using Pelmelio.Core.BoardComponent;
using System;
using Pelmelio.Core.Types;
using UnityEngine;

public class TC_ColorBombTileRenderer : TC_TileView
{
    /// <summary>
    /// Duration of both the shrink and the fade.
    /// </summary>
    private float waitTime = 0.5f;
    public GameObject DestroyEffectPrefabToSpawn { get; set; }
    public TileColorType effectColor { get; set; }
    public Type triggerType { get; set; }

    [Header("Effects")]
    public GameObject destroyEffectColorBombWithNormalOrTriggerTilePrefab;
    public GameObject destroyEffectColorBombWithColorBombPrefab;

    public override void DestroyView(object sourceDestroy, bool useEffect, System.Action<BoardElementComponent> endCallback)
    {
        if (useEffect || forceUseEffect)
        {
            AdvanceStateAnim();

            // Both tweens start after 0.8 s and end at 1.3 s. The callback below depends only on
            // destroyDuration, so it can fire before or after they end.
            transform.DOScale(0, waitTime).SetDelay(0.8f);
            GetComponentInChildren<SpriteRenderer>().DOFade(0,waitTime).SetDelay(0.8f);
            this.DoAfterSeconds(destroyDuration, () => { endCallback.SafeInvoke(this); });
        }
        else
        {
            endCallback.SafeInvoke(this);
        }
    }
}
