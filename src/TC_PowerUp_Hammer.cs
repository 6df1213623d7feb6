/*
 * Hammer power-up that destroys a selected tile through a hit animation driven by animation
 * events. Execute moves the hidden hammer view onto the target tile, shows it, and stores the
 * finish callback. The animation's hit, destroy-tile and finish events then spawn an impact
 * effect, destroy the tile, and drop and shrink the hammer before the callback runs. Init
 * subscribes to those static events and Clean unsubscribes, so the two must be paired.
 */
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.PowerUps;
using System;
using UnityEngine;

public class TC_PowerUp_Hammer : DestroyTilePowerUp
{
    public GameObject powerUpHammerEffect;

    /// <summary>
    /// When set, only this piece can be selected and taps on other pieces are ignored; when null,
    /// any piece can be selected.
    /// </summary>
    public Match3BoardPiece forcedTarget;

    private Action OnFinishCallback;

    public TC_PowerUp_Hammer()
    {

    }

    public override void Init()
    {
        base.Init();
        if (viewGO != null)
        {
            // The hammer view stays hidden until Execute places it on a target.
            viewGO.SetActive(false);
        }

        LinkEvents();
    }

    public override void Clean()
    {
        UnlinkEvents();
        base.Clean();
    }

    protected void LinkEvents()
    {
        PowerUpHammerAnimationEvents.OnPowerUpHammerEventHit += PowerUpHammerAnimationEvents_OnPowerUpHammerEventHit;
        PowerUpHammerAnimationEvents.OnPowerUpHammerEventDestroyTile += PowerUpHammerAnimationEvents_OnPowerUpHammerEventDestroyTile;
        PowerUpHammerAnimationEvents.OnPowerUpHammerEventFinishHitAnimation += PowerUpHammerAnimationEvents_OnPowerUpHammerEventFinishHitAnimation;
    }

    protected void UnlinkEvents()
    {
        PowerUpHammerAnimationEvents.OnPowerUpHammerEventHit -= PowerUpHammerAnimationEvents_OnPowerUpHammerEventHit;
        PowerUpHammerAnimationEvents.OnPowerUpHammerEventDestroyTile -= PowerUpHammerAnimationEvents_OnPowerUpHammerEventDestroyTile;
        PowerUpHammerAnimationEvents.OnPowerUpHammerEventFinishHitAnimation -= PowerUpHammerAnimationEvents_OnPowerUpHammerEventFinishHitAnimation;
    }

    public override void Execute(Action finishCallback = null)
    {
        if (viewGO != null && tileToDestroy != null)
        {
            SoundManager.Instance.PlaySound(SoundEvents.POWER_UP_HAMMER);

            viewGO.transform.position = tileToDestroy.transform.position;
            viewGO.SetActive(true);

        }

        // The callback is stored even when there is no view or tile, because the finish event
        // handler is what invokes it.
        OnFinishCallback = finishCallback;
    }

    public override void OnNewBoardPieceSelected(Match3BoardPiece boardPiece, TapGesture touchInfo)
    {
        if (forcedTarget == null || forcedTarget == boardPiece)
        {
            base.OnNewBoardPieceSelected(boardPiece, touchInfo);
        }
    }

    private void PowerUpHammerAnimationEvents_OnPowerUpHammerEventHit()
    {
        if (powerUpHammerEffect != null)
        {
            GameObject go = GameObject.Instantiate(powerUpHammerEffect);
            go.transform.position = tileToDestroy.transform.position;
        }
    }

    private void PowerUpHammerAnimationEvents_OnPowerUpHammerEventFinishHitAnimation()
    {
        // Without a view, the callback still runs so the caller is not left waiting.
        if (viewGO == null) {
            Debug.LogError("[TC_PowerUp_Hammer] ViewGO NULL");
            OnFinishCallback.SafeInvoke();

            return;
        }
        
        // The hammer drops 15 units over 1 s while shrinking to zero in 0.5 s, so the callback
        // fires halfway through the drop.
        viewGO.transform.DOLocalMoveY(viewGO.transform.localPosition.y - 15, 1);
        viewGO.transform.DOScale(Vector3.zero, .5f).OnComplete(() =>
        {
            OnFinishCallback.SafeInvoke();
        });

    }

    private void PowerUpHammerAnimationEvents_OnPowerUpHammerEventDestroyTile()
    {
        DestroySelectedTile();
    }


}
