/*
 * Tutorial step that makes the player use the hammer on one chosen board piece. Go takes the piece
 * from the first Component highlight item, puts an arrow on it and makes it the hammer's
 * forcedTarget. It also subscribes to the PowerUpsController's OnPowerUpUsed event and the static
 * AbstractTileInput tap event. The onDone and hammer fields carry state from Go to these handlers.
 * Taps and uses of other powerups clear the hammer's selected piece; a hammer use removes both
 * subscriptions and finishes the step.
 */
using System;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Input;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Types;
using UnityEngine;
using ControllerManager = Pelmelio.Core.Controller.ControllerManager;

public class ToscanaTutorialUseHammerPowerUp : ToscanaTutorialBase
{
    private Action onDone;
    private TC_PowerUp_Hammer hammer;
    
    public override void Go(ToscanaTutorialManager _manager, Action _onDone)
    {
        Match3BoardPiece target = null;
        foreach (var item in highlightObjects)
        {
            if (item == null)
            {
                continue;
            }

            if (item.type == ToscanaTutorialBase.HighlightItemType.Component)
            {
                // Stops at the first Component item even if it has no Match3BoardPiece, which
                // leaves target null for the check below.
                target = item.GetItem().GetComponent<Match3BoardPiece>();
                break;
            }
        }

        if (target == null)
        {
            Debug.LogError("Select the tutorial piece");
            _onDone.SafeInvoke();
            return;
        }

        SetArrowIndicator(target.transform, "MovetileIndicatorTap", 0.0f);

        var con = Pelmelio.Core.Utils.Singleton<ControllerManager>.Instance
            .GetController<PowerUpsController>();
        con.OnPowerUpUsed += OnOnPowerUpUsed;

        // The active hammer is looked up by the string form of PowerupType.Hammer.
        hammer = con.GetActivePowerUp<TC_PowerUp_Hammer>(PowerupType.Hammer.ToString());
        hammer.forcedTarget = target;

        // This is a static event, so the handler stays attached until OnOnPowerUpUsed removes it.
        AbstractTileInput.OnTapGestureRecognized += OnTapGestureRecognized;

        this.onDone = _onDone;
    }

    public void OnTapGestureRecognized(TapGesture eventData)
    {
        // Clears any piece the tap selected on the hammer.
        hammer.selectedBoardPiece = null;
    }

    private void OnOnPowerUpUsed(string powerupId)
    {
        // Any other powerup id falls through and only clears the hammer's selection, so the step
        // stays active.
        if (AbstractPowerUp.PowerUpIdToType(powerupId) == PowerupType.Hammer)
        {
            var con = Pelmelio.Core.Utils.Singleton<ControllerManager>.Instance
                .GetController<PowerUpsController>();
            con.OnPowerUpUsed -= OnOnPowerUpUsed;

            AbstractTileInput.OnTapGestureRecognized -= OnTapGestureRecognized;

            onDone.SafeInvoke();
            return;
        }

        hammer.selectedBoardPiece = null;
    }
}
