/*
 * Tracks colour accumulator tiles so that at most one accumulator per colour is active.
 * ActivateColorAcumulators runs at board start and whenever an accumulator finishes being
 * destroyed. It scans the board pieces, activates the first accumulator with hits left for each
 * colour not yet active, and parks the rest in the inactive set. When a TC_DefaultTile starts
 * being destroyed, the active accumulator of its colour takes the tile; once it has no hits left,
 * it hands over to an inactive one. TC_BoardAnimations reads the active set to block combining
 * tiles of those colours.
 */
using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using System.Collections.Generic;
using UnityEngine;

public class TC_ColorAccumulatorController : BoardPiecesBoardController
{

    /// <summary>
    /// Holds at most one accumulator per colour, while inactiveAccumulators keeps others waiting to
    /// replace one.
    /// </summary>
    private HashSet<TC_ColorAccumulatorTile> activeAccumulators;
    private HashSet<TC_ColorAccumulatorTile> inactiveAccumulators;

    public TC_ColorAccumulatorController()
    {
    }

    public override void Awake()
    {
        base.Awake();
        // The sets are created before LinkEvents, so no handler can run against a null set.
        this.activeAccumulators = new HashSet<TC_ColorAccumulatorTile>();
        this.inactiveAccumulators = new HashSet<TC_ColorAccumulatorTile>();
        LinkEvents();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnlinkEvents();
    }

    public HashSet<TC_ColorAccumulatorTile> GetActiveAccumulators()
    {
        return activeAccumulators;
    }

    private void LinkEvents()
    {
        Match3BoardGameLogic.OnStartBoard += Match3BoardGameLogic_OnStartBoard;
        Pelmelio.Core.BoardElement.Match3BoardElement.OnEndElementDestroy += Match3BoardElementOnOnEndElementDestroy;
        Pelmelio.Core.BoardElement.Match3BoardElement.OnStartElementDestroy += Match3BoardElementOnOnStartElementDestroy;
    }

    private void UnlinkEvents()
    {
        Match3BoardGameLogic.OnStartBoard -= Match3BoardGameLogic_OnStartBoard;
        Pelmelio.Core.BoardElement.Match3BoardElement.OnEndElementDestroy -= Match3BoardElementOnOnEndElementDestroy;
        Pelmelio.Core.BoardElement.Match3BoardElement.OnStartElementDestroy -= Match3BoardElementOnOnStartElementDestroy;
    }

    private void ActivateColorAcumulators()
    {
        // Seeding this set with the colours already active keeps a rescan from activating a second
        // accumulator of the same colour.
        HashSet<Pelmelio.Core.Types.TileColorType> activeColors = new HashSet<Pelmelio.Core.Types.TileColorType>();

        foreach (var item in activeAccumulators)
        {
            activeColors.Add(item.currentColor);
        }

        for (int i = 0; i < boardPieces.Count; i++)
        {
            TC_ColorAccumulatorTile acc = boardPieces[i].Tile as TC_ColorAccumulatorTile;
            // Accumulators with no hits left take no part in the scan at all.
            if (acc != null && acc.hits > 0)
            {
                // HashSet.Add returns false for a colour already taken. For example, with two red
                // accumulators that both have hits, the first in board order becomes active and
                // the second goes inactive.
                if (activeColors.Add(acc.currentColor))
                {
                    acc.Activate();
                    activeAccumulators.Add(acc);
                } else
                {
                    inactiveAccumulators.Add(acc);
                }
            }

        }
        // Accumulators that were already active come up again in the scan and land in the inactive
        // set because their colour is taken; this line removes them.
        inactiveAccumulators.ExceptWith(activeAccumulators);
    }


    #region Events
    private void Match3BoardGameLogic_OnStartBoard(BoardData obj)
    {
        ActivateColorAcumulators();
    }

    private void Match3BoardElementOnOnEndElementDestroy(Pelmelio.Core.BoardElement.Match3BoardElement obj)
    {
        TC_ColorAccumulatorTile acc = obj as TC_ColorAccumulatorTile;
        if (acc != null)
        {
            if (activeAccumulators.Contains(acc))
            {
                activeAccumulators.Remove(acc);
            }
            // The rescan lets a waiting accumulator of the destroyed one's colour become active.
            ActivateColorAcumulators();
        }
    }


    private void Match3BoardElementOnOnStartElementDestroy(Pelmelio.Core.BoardElement.Match3BoardElement obj)
    {
        TC_DefaultTile tile = obj as TC_DefaultTile;
        if (tile != null)
        {
            TC_ColorAccumulatorTile accFilled = null;
            // The first match is the only one, since the active set keeps one accumulator per
            // colour.
            foreach (var acc in activeAccumulators)
            {
                if (acc.currentColor == tile.TileColor)
                {
                    accFilled = acc;
                    break;
                }
            }

            if (accFilled != null)
            {
                // An accumulator with no hits left is retired, and the first inactive one of that
                // colour with hits left takes the tile. It leaves the inactive set when promoted.
                if (accFilled.hits > 0)
                {
                    accFilled.FillColorAccumulator(tile);
                } else
                {
                    activeAccumulators.Remove(accFilled);
                    // Removing from the set during the loop is followed at once by break, so
                    // enumeration never continues over the changed set. If no candidate qualifies,
                    // this tile is not stored.
                    foreach (var acc in inactiveAccumulators)
                    {
                        if (acc.currentColor == accFilled.currentColor && acc.hits > 0)
                        {
                            inactiveAccumulators.Remove(acc);
                            activeAccumulators.Add(acc);
                            acc.Activate();
                            acc.FillColorAccumulator(tile);
                            break;
                        }
                    }
                }
            }

        }
    }
    #endregion
}
