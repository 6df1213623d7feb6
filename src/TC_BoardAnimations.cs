/*
 * Extends the board animations with two extra rules. When any DefaultTile starts being destroyed,
 * its board piece switches to a destroyed-tile background. Tile combination is refused whenever an
 * active colour accumulator holds the first tile's colour.
 */
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using System.Collections.Generic;

public class TC_BoardAnimations : BoardAnimations
{
    public TC_BoardAnimations()
    {
    }

    /// <summary>
    /// Subscribes to a static event, and OnDestroy removes the same handler, so these two calls
    /// must stay paired.
    /// </summary>
    public void Start()
    {
        Match3BoardElement.OnStartElementDestroy += DefaultTileOnOnStartElementDestroy;
    }

    public void OnDestroy()
    {
        Match3BoardElement.OnStartElementDestroy -= DefaultTileOnOnStartElementDestroy;
    }

    private void DefaultTileOnOnStartElementDestroy(Match3BoardElement element)
    {
        // Only a destroyed DefaultTile has a BoardPiece to update; other element types are
        // skipped.
        if (element is DefaultTile && (element as DefaultTile).BoardPiece != null)
        {
            (element as DefaultTile).BoardPiece.TurnTileDestroyedBackground();
        }
    }

    public override bool CanCombineTiles(List<DefaultTile> _tileList)
    {
        // The base decision is kept unless an active accumulator shares the first tile's colour,
        // in which case the result becomes false.
        bool result = base.CanCombineTiles(_tileList);
        TC_ColorAccumulatorController accController = FindObjectOfType<TC_ColorAccumulatorController>();
        if (accController != null)
        {
            foreach (TC_ColorAccumulatorTile accTile in accController.GetActiveAccumulators())
            {
                // Only the first tile's colour is compared, so a list mixing colours is judged by
                // its element 0 alone.
                if (accTile.currentColor == _tileList[0].TileColor)
                {
                    result = false;
                    break;
                }
            }
        }

        return result;
    }
}
