/*
 * A crate tile whose health counts the bottles it still needs; RemainingBottles also subtracts
 * bottles still flying into it. The controller sets its count and activates it, and each bottle
 * passed to AddBottle is animated by the view before Destroy is called on the crate. Its
 * destruction is broadcast through a static event before the base destroy runs.
 */
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Utils;
using System;
using UnityEngine;

public class TC_TileWineBox : TC_DefaultTile {

    public static event Action<TC_TileWineBox> OnWineBoxTileDestroyed;
    private const int MAX_BOTTLES = 4;

    public int RemainingBottles
    {
        get
        {
            return health - flyingBottles;
        }
    }

    public int initialBottles = 0;

    private int flyingBottles;
    
    public override void InitComponent(bool forceInit = false)
    {
        base.InitComponent(forceInit);
    }

    protected override void EndDestroy(Action onFinishDestroy = null)
    {
        OnWineBoxTileDestroyed.SafeInvoke(this);
        base.EndDestroy(onFinishDestroy);
    }

    public void Activate(int bottles)
    {
        // A positive initialBottles overrides the argument: with initialBottles 1 health becomes
        // 3, otherwise bottles is used, and either result is capped at MAX_BOTTLES, so 6 becomes
        // 4.
        int realBottles = (initialBottles > 0) ? MAX_BOTTLES - initialBottles : bottles;
        health = Mathf.Min(realBottles, MAX_BOTTLES);

        if (view != null)
        {
            (view as TC_TileWineBoxRenderer).Open(health);
        }
    }

    public void SetBottles(int bottles)
    {
        int realBottles = (initialBottles > 0) ? MAX_BOTTLES - initialBottles : bottles;
        health = Mathf.Min(realBottles, MAX_BOTTLES);
    }

    public void AddBottle(TC_TileWineBottle bottle)
    {
        flyingBottles++;

        if (view == null)
            return;

        // The counter raised here is lowered only in the animation callback, after the Destroy
        // call and the stable-board check.
        Singleton<Match3BoardGameLogic>.Instance.IncrementCanWinLoseGame();
        (view as TC_TileWineBoxRenderer).AddBottleAnimation(bottle, () =>
        {
            SoundManager.Instance.PlaySound(SoundEvents.TILE_WINE_CRATE);
            flyingBottles--;
            IsDestructible = true;
            Destroy(this, false, true, null);
            IsDestructible = false;

            if (Singleton<Match3BoardGameLogic>.IsInstanceValid)
            {
                Singleton<Match3BoardGameLogic>.Instance.TryCheckStableBoard();
            }
            
            Singleton<Match3BoardGameLogic>.Instance.DecrementCanWinLoseGame();
        });
    }
}
