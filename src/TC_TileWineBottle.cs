/*
 * A wine bottle rescue tile that gains a listener for color-bomb neighbour destruction on init,
 * ignores the moving-stopped event, and plays the bottle sound once its base destroy has run.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using System;
using UnityEngine;

public class TC_TileWineBottle : RescueTile {

    public override void InitComponent(bool forceInit = false)
    {
        base.InitComponent(forceInit);

        gameObject.GetOrAddComponent<DestroyByColorBombNeigbourListener>();
    }

    public override void RaiseEventTileMovingStopped()
    {
        // DO NOTHING, WE DONT WANNA DESTROYED BY COLOREDS BOMBS
    }

    protected override void EndDestroy(Action onFinishDestroy = null)
    {
        base.EndDestroy(onFinishDestroy);

        SoundManager.Instance.PlaySound(SoundEvents.TILE_WINE_BOTTLE);
    }
}
