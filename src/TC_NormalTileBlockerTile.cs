/*
 * Colored blocker tile that cannot be moved. When a hit leaves it at Health 1, it removes itself
 * and spawns a normal tile of the same color at its cell. Its color is chosen once by
 * GenerateColor and kept in currentColor.
 */
using System;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Input;
using Pelmelio.Core.Providers;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Elrivio.Tools;
using UnityEngine;
using UnityEngine.Rendering;

public class TC_NormalTileBlockerTile : TC_DefaultTile
{
	public TileColorType currentColor;
	private Match3BoardPiece lockedBp;
	public int colorGroup = -1;

	public override void InitComponent(bool forceInit = false)
	{
	    // The color is assigned before base.InitComponent runs, and movement is switched off after
	    // it, so these two values override whatever the base set.
	    this.TileColor = this.GenerateColor();
		if (this.TileColor == TileColorType.None)
		{
			Debug.LogError("TC_NormalTileBlockerTile - color none");
		}
        base.InitComponent(forceInit);
        this.MoveEnabled = false;
        this.IsUserMoveable = false;
    }

    protected TileColorType GenerateColor()
    {
        // A preset or earlier color is reused. Otherwise, colorGroup -1 picks a uniformly random
        // entry of the board's color list, and any other value reads that entry of tileGroups.
        if (this.currentColor == TileColorType.None)
        {
            if (this.colorGroup == -1)
            {
                var colors= Match3BoardGameLogic.Instance.CurrentBoardData.Provider.GetColorsWithProbabilityInBoard();
                int idx = UnityEngine.Random.Range(0, colors.Count);
                currentColor = colors[idx];
            }
            else
            {
                currentColor = Match3BoardGameLogic.Instance.CurrentBoardData.Provider.tileGroups[colorGroup];
            }
        }
        return this.currentColor;
    }
    
    protected override void EndHit(Action onFinishHit)
	{
		base.EndHit(onFinishHit);
		if (this.Health == 1)
		{
			// The view is detached and cleared before Destroy, so it stays visible until the
			// destroy callback removes it and spawns the replacement. TileColor is cleared, while
			// currentColor keeps the color for the new NORMAL tile.
			Transform tView = this.view.transform;
			tView.parent = null;
			this.view = null;
			this.TileColor = TileColorType.None;
			this.Destroy(this, false, false, () =>
			{
				GameObject.Destroy(tView.gameObject);
				Match3BoardGameLogic.Instance.CurrentBoardData.BoardRenderer.SpawnSpecificTileAt(this.BoardPiece.BoardPosition.row, this.BoardPiece.BoardPosition.col, TileType.NORMAL, currentColor);
			});
		}
	}
}
