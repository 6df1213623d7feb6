/*
 * Default match-3 tile behaviour. A tap plays the view's tap animation when the tile is
 * user-moveable. Destruction always plays a sound, but the visual effect is dropped while the tile
 * still counts toward an unfinished destroy-tile win condition. TC_TileView.DestroyView asks
 * ShouldUseDestructionEffect too before it fires its destroy animation.
 */
using System;
using Pelmelio.Core;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Input;
using Pelmelio.Core.Interfaces;
using Pelmelio.Core.Utils;
using UnityEngine;

public class TC_DefaultTile : DefaultTile
{
    public bool flyToObjective = true;
    
	public override void RaiseEventTileTap()
	{
		base.RaiseEventTileTap();
		if (this.view != null && this.isUserMoveable)
		{
			(this.view as TC_TileView).PlayTapAnimation();
		}
	}

    protected override void ElementDestroy(bool useEffect, Action onFinishDestroy)
    {
        SoundManager.Instance.PlaySound(SoundEvents.TILE_DESTROY_NORMAL);
        // The effect survives only if the caller asked for it and ShouldUseDestructionEffect
        // agrees; the sound above plays either way.
        base.ElementDestroy(useEffect && this.ShouldUseDestructionEffect(), onFinishDestroy);
    }

    public virtual bool ShouldUseDestructionEffect()
    {
        bool useEffect = true;
        var winCondition = Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition;
        // A combined condition turns the effect off if any incomplete child destroy-tile condition
        // matches this tile; a single condition is checked directly.
        if (winCondition is CombinedWinCondition combinedWinCondition)
        {
            foreach (var childWinCondition in combinedWinCondition.Conditions)
            {
                if (!childWinCondition.isCompleted && childWinCondition is DestroyTileWinCondition destroyTileWinCondition && IsTileOfCondition(destroyTileWinCondition))
                {
	                useEffect = false;
                    break;
                }
            }
        }
        else
        {
            if (!winCondition.isCompleted && winCondition is DestroyTileWinCondition destroyTileWinCondition && IsTileOfCondition(destroyTileWinCondition))
            {
                useEffect = false;
            }
        }

        return useEffect;
    }
    
    protected bool IsTileOfCondition(DestroyTileWinCondition winCondition)
    {
        // Each check is skipped when its flag is off: with CheckTileType false and CheckTileColor
        // true, any tile of the condition's color matches. this != null uses Unity's overloaded
        // equality, so a destroyed tile matches nothing.
        return this != null && (!winCondition.CheckTileType || winCondition.TileType == this.TileType) && (!winCondition.CheckTileColor || winCondition.TileColor == this.TileColor);
    }
}
