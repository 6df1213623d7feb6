/*
 * Clears a cross-shaped area around the triggering piece: a band of full rows and a band of full
 * columns, each reaching affectedRatio - 1 lines to either side of the piece's row and column.
 * GetAffectedElements fills AffectedElements and the per-line lists rowElements and
 * columnElements. SortAffectedElements reorders each line from the piece's position outward. The
 * two coroutines then walk those lists two cells per line per pass, either destroying the cells or
 * shockwaving neighbours that GetNeighboursElements collected into NeigbourElements. Init must run
 * first because it creates the level lists, and sorting only makes sense after the lists are
 * filled.
 */
using System.Collections.Generic;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class CrossDestroyElementEffect : BaseDestroyElementEffect
    {
        /// <summary>
        /// Holds one list for each band row that lies on the board, in order from the lowest
        /// offset. Offsets that fall off the board get no list, so a level index equals an offset
        /// only when no row was clipped.
        /// </summary>
        public List<List<Match3BoardElement>> rowElements;
        /// <summary>
        /// Works like rowElements for the band's columns. A cell where a band row crosses a band
        /// column is listed in both.
        /// </summary>
        public List<List<Match3BoardElement>> columnElements;

        /// <summary>
        /// These use only the first level's length. ShockwaveAffectedElementsDelayed takes its pass
        /// count from them, while DestroyAffectedElementsDelayed uses MaxLevelCount.
        /// </summary>
        private int FirstRowElementsCount => rowElements.Count > 0 ? rowElements[0].Count : 0;
        private int FirstColumnElementsCount => columnElements.Count > 0 ? columnElements[0].Count : 0;

        /// <summary>
        /// Returns the length of the longest level, or 0 when there are no levels. For levels of 6,
        /// 4 and 6 cells it returns 6.
        /// </summary>
        private static int MaxLevelCount(List<List<Match3BoardElement>> levels)
        {
            int max = 0;
            foreach (var level in levels)
            {
                max = Mathf.Max(max, level.Count);
            }

            return max;
        }

        /// <summary>
        /// Both level lists are recreated after the base setup, so a reused effect starts with no
        /// levels left from an earlier run.
        /// </summary>
        public override void Init(List<DefaultTile> tileList)
        {
            base.Init(tileList);
            rowElements = new List<List<Match3BoardElement>>();
            columnElements = new List<List<Match3BoardElement>>();
        }

        protected override void GetNeighboursElements()
        {
            // Walking up to the larger level count lets row and column levels with the same index
            // share one step, even when one side has fewer levels.
            int levels = Mathf.Max(this.rowElements.Count, this.columnElements.Count);
            for (int i = 0; i < levels; i++)
            {
                if (i < this.rowElements.Count)
                {
                    List<Match3BoardElement> rowElements = this.rowElements[i];
                    foreach (var element in rowElements)
                    {
                        var p = element as Match3BoardPiece;
                        if (p != null)
                        {
                            foreach (var link in p.links)
                            {
                                // A link is skipped when it is in the line being scanned, is
                                // already collected, or is the triggering element. Links in other
                                // levels of the band are not excluded, so a cell of an adjacent
                                // band row can be collected as a neighbour.
                                if (link != null && !rowElements.Contains(link) &&
                                    !NeigbourElements.Contains(link) &&
                                    link != BoardElement)
                                {
                                    NeigbourElements.Add(link);
                                }
                            }
                        }
                    }
                }

                if (i < this.columnElements.Count)
                {
                    List<Match3BoardElement> columnElements = this.columnElements[i];

                    foreach (var element in columnElements)
                    {
                        var p = element as Match3BoardPiece;
                        if (p != null)
                        {
                            foreach (var link in p.links)
                            {
                                if (link != null && !columnElements.Contains(link) &&
                                    !NeigbourElements.Contains(link) &&
                                    link != BoardElement)
                                {
                                    NeigbourElements.Add(link);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void GetAffectedElements()
        {
            BoardCoord positionCoord = BoardElement.BoardPosition;

            // affectedRatio counts the centre line. A ratio of 2 gives offsets -1..1, which is
            // three rows and three columns; a ratio of 1 gives only the piece's own row and
            // column; a ratio of 0 gives none.
            int affected = affectedRatio - 1;
            // index counts only rows that passed the bounds check, so it always addresses the list
            // just added, even after rows above the board were skipped.
            int index = 0;
            for (int i = -affected; i <= affected; i++)
            {
                int row = positionCoord.row + i;
                if (row < BoardElement.Board.NumRows && row >= 0)
                {
                    rowElements.Add(new List<Match3BoardElement>());
                    for (int col = 0; col < BoardElement.Board.NumColumns; col++)
                    {
                        if (!BoardElement.Board.IsValidCoord(row, col))
                        {
                            continue;
                        }

                        Match3BoardPiece table = BoardElement.Board[row, col];

                        // other tile && !frozen
                        if (table != null && table != BoardElement && table.owner == null)
                        {
                            AffectedElements.Add(table);
                            rowElements[index].Add(table);
                        }
                    }

                    index++;
                }
            }

            // index restarts because columnElements is a separate list of levels. A cell where a
            // band row crosses a band column reaches AffectedElements.Add a second time here.
            index = 0;
            for (int i = -affected; i <= affected; i++)
            {
                int col = positionCoord.col + i;
                if (col < BoardElement.Board.NumColumns && col >= 0)
                {
                    columnElements.Add(new List<Match3BoardElement>());
                    for (int row = 0; row < BoardElement.Board.NumRows; row++)
                    {
                        if (!BoardElement.Board.IsValidCoord(row, col))
                        {
                            continue;
                        }

                        Match3BoardPiece table = BoardElement.Board[row, col];

                        // other tile && !frozen
                        if (table != null && table != BoardElement && table.owner == null)
                        {
                            AffectedElements.Add(table);
                            columnElements[index].Add(table);
                        }
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Rebuilds one row in the order its cells will be destroyed, keeping only cells in
        /// AffectedElements. The walk starts one column right and one column left of the piece,
        /// steps outward, and takes the right cell before the left at each distance. On a 7-column
        /// board with the piece in column 3 the result is columns 4, 2, 5, 1, 6, 0. The piece's own
        /// column is never visited; those cells are covered by the centre column level instead.
        /// </summary>
        protected void SortRow(out List<Match3BoardElement> originalRow, int fromRowPosition)
        {
            List<Match3BoardElement> selectedRow = new List<Match3BoardElement>();
            int rowDestroyedElementPosition = BoardElement.BoardPosition.col;
            int rowForRight = fromRowPosition;

            for (int right = rowDestroyedElementPosition + 1, left = rowDestroyedElementPosition - 1; right < BoardElement.Board.NumColumns || left >= 0; right++, left--)
            {
                if (right < BoardElement.Board.NumColumns)
                {
                    Match3BoardElement rightTile = BoardElement.Board[rowForRight, right];
                    if (AffectedElements.Contains(rightTile))
                    {
                        selectedRow.Add(rightTile);
                    }
                }

                if (left >= 0)
                {
                    Match3BoardElement leftTile = BoardElement.Board[rowForRight, left];
                    if (AffectedElements.Contains(leftTile))
                    {
                        selectedRow.Add(leftTile);
                    }
                }
            }

            originalRow = selectedRow;
        }

        /// <summary>
        /// Uses the same walk as SortRow, but down a column: the cell above comes before the cell
        /// below at each distance, and the piece's own row is skipped. With the piece in row 2 of a
        /// 6-row board the order is rows 1, 3, 0, 4, 5.
        /// </summary>
        protected void SortColumn(out List<Match3BoardElement> originalColumn, int fromColPosition)
        {
            List<Match3BoardElement> selectedColumn = new List<Match3BoardElement>();
            int colForBottom = fromColPosition;
            int columDestroyedElementPosition = BoardElement.BoardPosition.row;

            for (int top = columDestroyedElementPosition - 1, bottom = columDestroyedElementPosition + 1; top >= 0 || bottom < BoardElement.Board.NumRows; top--, bottom++)
            {
                if (top >= 0)
                {
                    Match3BoardElement topTile = BoardElement.Board[top, colForBottom];
                    if (AffectedElements.Contains(topTile))
                    {
                        selectedColumn.Add(topTile);
                    }
                }

                if (bottom < BoardElement.Board.NumRows)
                {
                    Match3BoardElement bottomTile = BoardElement.Board[bottom, colForBottom];
                    if (AffectedElements.Contains(bottomTile))
                    {
                        selectedColumn.Add(bottomTile);
                    }
                }
            }

            originalColumn = selectedColumn;
        }

        /// <summary>
        /// row[0] gives the line's row or column. A level with no pieces is kept as it is,
        /// unsorted.
        /// </summary>
        protected override void SortAffectedElements()
        {
            List<List<Match3BoardElement>> tableSortedRow = new List<List<Match3BoardElement>>();
            List<List<Match3BoardElement>> tableSortedCol = new List<List<Match3BoardElement>>();

            if (AffectedElements != null && AffectedElements.Count > 0)
            {
                for (int level = 0; level < rowElements.Count; level++)
                {
                    var row = rowElements[level];
                    if (row.Count > 0)
                    {
                        SortRow(out row, row[0].BoardPosition.row);
                    }
                    tableSortedRow.Add(row);
                }

                for (int level = 0; level < columnElements.Count; level++)
                {
                    var col = columnElements[level];
                    if (col.Count > 0)
                    {
                        SortColumn(out col, col[0].BoardPosition.col);
                    }
                    tableSortedCol.Add(col);
                }
            }

            // If AffectedElements is empty, both sorted lists stay empty and the original levels
            // are kept unsorted.
            if (tableSortedRow.Count > 0)
            {
                rowElements = tableSortedRow;
            }

            if (tableSortedCol.Count > 0)
            {
                columnElements = tableSortedCol;
            }
        }

        protected override System.Collections.IEnumerator DestroyAffectedElementsDelayed()
        {
            // Each pass clears positions i and i + 1 of every row and column level, which in
            // sorted order is one distance step on both sides of the piece. After every pass,
            // including the last, the coroutine waits delayBetweenDestroyAffectedElements. Row
            // levels of 6 cells and column levels of 5 give passes at i = 0, 2 and 4, so three
            // waits.
            int levels = Mathf.Max(rowElements.Count, columnElements.Count);
            int rowElementsCount = MaxLevelCount(rowElements);
            int colElementsCount = MaxLevelCount(columnElements);
            for (int i = 0; i < Mathf.Max(rowElementsCount, colElementsCount); i += 2)
            {
                for (int step = 0; step < levels; step++)
                {
                    // A side with fewer levels yields null here and adds nothing to that step.
                    List<Match3BoardElement> row = step < rowElements.Count ? rowElements[step] : null;
                    List<Match3BoardElement> col = step < columnElements.Count ? columnElements[step] : null;
                    Match3BoardPiece element01 = null;
                    Match3BoardPiece element02 = null;
                    Match3BoardPiece element03 = null;
                    Match3BoardPiece element04 = null;

                    if (row != null && i < row.Count)
                    {
                        element01 = row[i] as Match3BoardPiece;
                    }

                    if (col != null && i < col.Count)
                    {
                        element04 = col[i] as Match3BoardPiece;
                    }

                    if (row != null && i + 1 < row.Count)
                    {
                        element02 = row[i + 1] as Match3BoardPiece;
                    }

                    if (col != null && i + 1 < col.Count)
                    {
                        element03 = col[i + 1] as Match3BoardPiece;
                    }


                    // The as casts drop any element that is not a Match3BoardPiece, so this loop
                    // does not destroy such an element.
                    if (element01 != null)
                    {
                        DestroyAffectedElement(element01, false, true);
                    }

                    if (element02 != null)
                    {
                        DestroyAffectedElement(element02, false, true);
                    }

                    if (element03 != null)
                    {
                        DestroyAffectedElement(element03, false, true);
                    }

                    if (element04 != null)
                    {
                        DestroyAffectedElement(element04, false, true);
                    }
                }

                yield return new WaitForSeconds(delayBetweenDestroyAffectedElements);
            }

            // allElementsDestroyed is set only after the final wait. The end event is raised here
            // only when destroyEffectAfterAffectedElementsFinished is set.
            allElementsDestroyed = true;

            if (destroyEffectAfterAffectedElementsFinished)
            {
                RaiseOnEffectEnd();
            }
        }

        protected override System.Collections.IEnumerator ShockwaveAffectedElementsDelayed()
        {
            // Walks the levels like the destroy pass, but shockwaves the neighbours that share
            // each cell's row or column instead of the cell itself. The pass count comes from the
            // lengths of the first row level and the first column level.
            int levels = Mathf.Max(rowElements.Count, columnElements.Count);
            int elementsCount = Mathf.Max(FirstRowElementsCount, FirstColumnElementsCount);
            for (int i = 0; i < elementsCount; i += 2)
            {
                for (int step = 0; step < levels; step++)
                {
                    List<Match3BoardElement> row = step < rowElements.Count ? rowElements[step] : null;
                    List<Match3BoardElement> col = step < columnElements.Count ? columnElements[step] : null;
                    Match3BoardPiece element01 = null;
                    Match3BoardPiece element02 = null;
                    Match3BoardPiece element03 = null;
                    Match3BoardPiece element04 = null;

                    if (row != null && i < row.Count)
                    {
                        element01 = row[i] as Match3BoardPiece;
                    }

                    if (col != null && i < col.Count)
                    {
                        element02 = col[i] as Match3BoardPiece;
                    }

                    if (row != null && i + 1 < row.Count)
                    {
                        element03 = row[i + 1] as Match3BoardPiece;
                    }

                    if (col != null && i + 1 < col.Count)
                    {
                        element04 = col[i + 1] as Match3BoardPiece;
                    }

                    // A fresh list is made for each level step, so a neighbour found from two
                    // levels is shockwaved once per level within the same pass.
                    List<Match3BoardElement> candidates = new List<Match3BoardElement>();

                    if (element01 != null)
                    {
                        GetNeighbourCandidates(element01, ref candidates);
                    }

                    if (element02 != null)
                    {
                        GetNeighbourCandidates(element02, ref candidates);
                    }

                    if (element03 != null)
                    {
                        GetNeighbourCandidates(element03, ref candidates);
                    }

                    if (element04 != null)
                    {
                        GetNeighbourCandidates(element04, ref candidates);
                    }

                    if (candidates != null)
                    {
                        foreach (var candidate in candidates)
                        {
                            ShockwaveAffectedElement(candidate);
                        }
                    }
                }

                yield return new WaitForSeconds(delayBetweenDestroyAffectedElements);
            }
        }

        /// <summary>
        /// Adds every collected neighbour in the piece's column, then every one in its row,
        /// skipping any already present. The ref list builds up across the calls for the four cells
        /// of a step.
        /// </summary>
        protected void GetNeighbourCandidates(Match3BoardPiece piecePosition, ref List<Match3BoardElement> candidates)
        {
            int row = piecePosition.BoardPosition.row;
            int col = piecePosition.BoardPosition.col;

            foreach (Match3BoardElement neighbourElement in NeigbourElements)
            {
                if (neighbourElement.BoardPosition.col == col)
                {
                    if (!candidates.Contains(neighbourElement))
                    {
                        candidates.Add(neighbourElement);
                    }
                }
            }

            foreach (Match3BoardElement neighbourElement in NeigbourElements)
            {
                if (neighbourElement.BoardPosition.row == row)
                {
                    if (!candidates.Contains(neighbourElement))
                    {
                        candidates.Add(neighbourElement);
                    }
                }
            }
        }
    }
}
