/*
 * Destroys the board pieces around a bomb in rings, spreading outward from its centre.
 * GetAffectedElements fills both the flat AffectedElements list and affectedElementsByLevel, where
 * each piece is grouped by its ring distance from the bomb. The two coroutines read those groups
 * in the order of that distance, one group per delay step. Execute picks an activation sound from
 * affectedRatio before handing control to the base effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using UnityEngine;

public class TC_BombDestoyEffect : SquareDestroyElementEffect
{
    /// <summary>
    /// Set when a destroy pass starts; a later pass waits one frame before going on.
    /// </summary>
    protected bool destroying;
    /// <summary>
    /// Pieces keyed by ring distance max(|dx|,|dy|) from the bomb; key 0 is the bomb's own square.
    /// </summary>
    protected Dictionary<int, List<Match3BoardPiece>> affectedElementsByLevel = new Dictionary<int, List<Match3BoardPiece>>();

    public override void Execute(Match3BoardElement elementPosition, Action<AbstractDestroyElementEffect> onFinish = null)
    {
        // A ratio of 1 plays the single-bomb sound, any other ratio below 99 plays the double-bomb
        // sound, and 99 or more plays the double-color-bomb sound.
        if (affectedRatio == 1)
        {
            SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_BOMB);
        }
        else if (affectedRatio < 99)
        {
            SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_DOUBLE_BOMB);
        }
        else if (affectedRatio >= 99)
        {
            SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_DOUBLE_COLOR_BOMB);
        }

        base.Execute(elementPosition, onFinish);
    }

    public override void GetAffectedElements()
    {
        if (BoardElement != null && BoardElement.Board != null)
        {
            var coord = BoardElement.BoardPosition;
            var col = coord.col;
            var row = coord.row;

            var ratio = affectedRatio;

            // Walks a (2·ratio+1)-wide square centred on the bomb, with i as the column offset and
            // j as the row offset.
            for (var i = -ratio; i <= ratio; i++)
            {
                var x = col + i;
                // Columns are checked against NumColumns (exclusive), while rows are checked
                // against BottomRow (inclusive).
                if (x < 0 || x >= BoardElement.Board.NumColumns)
                {
                    continue;
                }

                for (var j = -ratio; j <= ratio; j++)
                {
                    var di = Math.Abs(i);
                    var dj = Math.Abs(j);
                    // Drops the four corner cells of the square. With ratio 1 this leaves 3×3−4 =
                    // 5 cells: the centre plus its four straight neighbours.
                    if (di == dj && Math.Abs(i) == Math.Abs(ratio))
                    {
                        continue;
                    }

                    // For ratio 3 this also drops the 8 cells at offsets (±2,±3) and (±3,±2),
                    // which rounds the shape: 49−4−8 = 37 cells.
                    if (ratio == 3 && di + dj == 5)
                    {
                        continue;
                    }

                    var y = row + j;
                    if (y < 0 || y > BoardElement.Board.BottomRow)
                    {
                        continue;
                    }

                    var result = BoardElement.Board[y, x];
                    if (result != null)
                    {
                        AffectedElements.Add(result);
                        // The ring level is the larger of the two offsets. For example, offset
                        // (1,−2) lands in level 2.
                        var dvalue = Math.Max(di, dj);
                        List<Match3BoardPiece> correspondingLevelList;
                        if (!affectedElementsByLevel.ContainsKey(dvalue))
                        {
                            correspondingLevelList = new List<Match3BoardPiece>();
                            affectedElementsByLevel.Add(dvalue, correspondingLevelList);
                        }
                        else
                        {
                            correspondingLevelList = affectedElementsByLevel[dvalue];
                        }

                        correspondingLevelList.Add(result);
                    }
                }
            }
        }
    }

    protected override IEnumerator DestroyAffectedElementsDelayed()
    {
        if (destroying)
        {
            yield return null;
        }

        destroying = true;

        // Destroys ring by ring from the centre out. There is no wait after level 0, so levels 0
        // and 1 go together; with ratio 2 the order is levels 0+1, wait, level 2, wait.
        for (var level = 0; level <= affectedRatio; level++)
        {
            if (!affectedElementsByLevel.ContainsKey(level))
            {
                continue;
            }

            var levelElements = affectedElementsByLevel[level];
            if (levelElements == null || levelElements.Count == 0)
            {
                continue;
            }

            for (var i = 0; i < levelElements.Count; i++)
            {
                var boardPiece = levelElements[i];
                if (boardPiece != null)
                {
                    DestroyAffectedElement(boardPiece, false, true);
                }
            }

            if (level != 0)
            {
                yield return new WaitForSeconds(delayBetweenDestroyAffectedElements);
            }
        }

        // Effect end is raised here only when the effect is set to finish after its affected
        // pieces.
        allElementsDestroyed = true;
        if (destroyEffectAfterAffectedElementsFinished)
        {
            RaiseOnEffectEnd();
        }
    }

    protected override IEnumerator ShockwaveAffectedElementsDelayed()
    {
        // Keys are sorted because Dictionary key order is not guaranteed, and the shockwave must
        // travel outward.
        List<int> orderedKeys = new List<int>(affectedElementsByLevel.Keys.OrderBy(key => key));
        foreach (int orderedKey in orderedKeys)
        {
            var pieces = affectedElementsByLevel[orderedKey];
            foreach (var boardPiece in pieces)
            {
                if (boardPiece != null)
                {
                    ShockwaveAffectedElement(boardPiece);
                }
            }

            // This waits after every level, including the last, before the neighbours are hit.
            yield return new WaitForSeconds(delayBetweenShockwaveAffectedElements);
        }

        // Neighbour pieces outside the blast get their shockwave all at once, after the last
        // level.
        if (NeigbourElements != null)
        {
            foreach (var neigbour in NeigbourElements)
            {
                if (neigbour != null)
                {
                    ShockwaveAffectedElement(neigbour);
                }
            }
        }
    }
}
