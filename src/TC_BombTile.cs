/*
 * Bomb tile that plays its creation sound when it is initialised and otherwise uses the base bomb
 * behaviour.
 */
using System;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using UnityEngine;

public class TC_BombTile : BombTile
{
    public override void InitComponent(bool forceInit = false)
    {
        base.InitComponent(forceInit);

        // for sound
        SoundManager.Instance.PlaySound(SoundEvents.TILE_CREATION_BOMB);
    }

    protected override void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, Action endCallback)
    {
        base.PlayDestructionEffect(destructionInstance, endCallback);
    }
}
