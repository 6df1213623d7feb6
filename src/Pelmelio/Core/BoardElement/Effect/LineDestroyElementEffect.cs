/*
 * Destroys a band of full rows or full columns through the triggering element, chosen by
 * destroyRow, that is 2 × (affectedRatio − 1) + 1 lines wide. GetAffectedElements builds one list
 * per band offset in elements and fills AffectedElements. SortAffectedElements reorders each
 * non-empty list from the element's column or row outward. The two coroutines walk the sorted
 * lists two cells per line per pass, either destroying cells or shockwaving the neighbours
 * GetNeighboursElements collected. Init must run first because it creates elements.
 */
using System.Collections.Generic;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;
using Match3BoardElement = Pelmelio.Core.BoardElement.Match3BoardElement;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class LineDestroyElementEffect : BaseDestroyElementEffect
    {
        /// <summary>
        /// True selects rows and false selects columns. It also decides whether neighbour
        /// candidates are matched by column or by row.
        /// </summary>
        public bool destroyRow;

        /// <summary>
        /// Before sorting, this holds exactly one list per band offset, empty when that line is off
        /// the board. After sorting, only the non-empty lists remain, in offset order.
        /// </summary>
        public List<List<Match3BoardElement>> elements;

        private bool destroying;

        public override void Init(List<DefaultTile> tileList)
        {
            base.Init(tileList);

            elements = new List<List<Match3BoardElement>>();

            // Each Init call moves the effect another 5 units along negative z, so calling it
            // twice on one object stacks the offset.
            transform.position = transform.position + new Vector3(0, 0, -5);
        }

        protected override void GetNeighboursElements()
        {
            // Collects the links of every band cell that are not in that cell's own line and are
            // not the triggering element. elements must hold at least one list when this runs.
            var amountOfLists = elements.Count;
            var elementsLength = elements[0].Count;
            for (int i = 0; i < amountOfLists; i++)
            {
                List<Match3BoardElement> toDestroyList = elements[i];
                foreach (var element in toDestroyList)
                {
                    var p = element as Match3BoardPiece;
                    if (p != null)
                    {
                        foreach (var link in p.links)
                        {
                            if (link != null && !toDestroyList.Contains(link) &&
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

        public override void GetAffectedElements()
        {
            BoardCoord positionCoord = BoardElement.BoardPosition;

            // Check whether is a row or col destroy
            // Destroying, from row center, to ratio each time
            int affected = affectedRatio - 1;
            // A list is added for every offset, even one off the board, so offset i always sits at
            // elements[i + affected]. The triggering element is included, and no owner check is
            // made.
            if (destroyRow)
            {
                int index = 0;
                // row remove
                for (int i = -affected; i <= affected; i++)
                {
                    int row = positionCoord.row + i;
                    elements.Add(new List<Match3BoardElement>());

                    for (int col = 0; col < BoardElement.Board.NumColumns; col++)
                    {
                        if (!BoardElement.Board.IsValidCoord(row, col))
                        {
                            continue;
                        }

                        Match3BoardPiece table = BoardElement.Board[row, col];
                        if (table != null)
                        {
                            AffectedElements.Add(table);
                            elements[index].Add(table);
                        }
                    }

                    index++;
                }
            }
            else
            {
                // col remove
                int index = 0;
                for (int i = -affected; i <= affected; i++)
                {
                    int col = positionCoord.col + i;

                    elements.Add(new List<Match3BoardElement>());

                    for (int row = 0; row < BoardElement.Board.NumRows; row++)
                    {
                        if (!BoardElement.Board.IsValidCoord(row, col))
                        {
                            continue;
                        }

                        Match3BoardPiece table = BoardElement.Board[row, col];
                        if (table != null)
                        {
                            AffectedElements.Add(table);
                            elements[index].Add(table);
                        }
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Each level is sorted once, from the row or column of its own offset.
        /// </summary>
        protected override void SortAffectedElements()
        {
            List<List<Match3BoardElement>> tableSorted = new List<List<Match3BoardElement>>();

            BoardCoord positionCoord = BoardElement.BoardPosition;

            // Check whether is a row or col destroy
            // Destroying, from row center, to ratio each time
            int affected = affectedRatio - 1;
            if (AffectedElements != null && AffectedElements.Count > 0)
            {
                if (destroyRow)
                {
                    for (int i = -affected; i <= affected; i++)
                    {
                        int rowForRight = positionCoord.row + i;
                        // Relies on the one-list-per-offset layout from GetAffectedElements. With
                        // a ratio of 2, offsets -1, 0 and 1 read elements[0], [1] and [2].
                        List<Match3BoardElement> row = elements[i + affected];

                        if (row.Count > 0)
                        {
                            SortRow(out row, rowForRight);

                            tableSorted.Add(row);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < elements.Count; i++)
                    {
                        List<Match3BoardElement> col = elements[i];

                        if (col.Count > 0)
                        {
                            // positionCoord.col + i - affected is the column of list i, the same
                            // offset mapping the row branch uses.
                            SortColumn(out col, positionCoord.col + i - affected);

                            tableSorted.Add(col);
                        }
                    }
                }
            }

            // Empty lines are dropped from the sorted result; if every line is empty, the unsorted
            // lists are kept.
            if (tableSorted.Count > 0)
            {
                elements = tableSorted;
            }
        }

        protected override System.Collections.IEnumerator DestroyAffectedElementsDelayed()
        {
            if (destroying)
            {
                yield return null;
            }

            destroying = true;

            var levels = elements.Count;
            int elementsCount = 0;
            foreach (var level in elements)
            {
                elementsCount = Mathf.Max(elementsCount, level.Count);
            }

            // Two cells per level are cleared per pass, taken from the centre outward in the
            // sorted order, and the longest level's length sets the number of passes.
            for (int i = 0; i < elementsCount; i += 2)
            {
                for (int step = 0; step < levels; step++)
                {
                    List<Match3BoardElement> row = elements[step];

                    Match3BoardPiece element01 = null;
                    Match3BoardPiece element02 = null;

                    if (i < row.Count)
                    {
                        element01 = row[i] as Match3BoardPiece;
                    }

                    if (i + 1 < row.Count)
                    {
                        element02 = row[i + 1] as Match3BoardPiece;
                    }

                    if (element01 != null)
                    {
                        DestroyAffectedElement(element01, false, true);
                    }

                    if (element02 != null)
                    {
                        DestroyAffectedElement(element02, false, true);
                    }
                }

                yield return new WaitForSeconds(delayBetweenDestroyAffectedElements);
            }

            // allElementsDestroyed is set after the final wait. The end event is raised here only
            // when destroyEffectAfterAffectedElementsFinished is set.
            allElementsDestroyed = true;

            if (destroyEffectAfterAffectedElementsFinished)
            {
                RaiseOnEffectEnd();
            }
        }

        protected override System.Collections.IEnumerator ShockwaveAffectedElementsDelayed()
        {
            // Walks the lists like the destroy pass but shockwaves each cell's neighbours instead
            // of the cell. The pass count comes from the length of elements[0], so elements must
            // not be empty here.
            int levels = elements.Count;
            int elementsCount = elements[0].Count;
            for (int i = 0; i < elementsCount; i += 2)
            {
                for (int step = 0; step < levels; step++)
                {
                    List<Match3BoardElement> row = elements[step];

                    Match3BoardPiece element01 = null;
                    Match3BoardPiece element02 = null;

                    if (i < row.Count)
                    {
                        element01 = row[i] as Match3BoardPiece;
                    }

                    if (i + 1 < row.Count)
                    {
                        element02 = row[i + 1] as Match3BoardPiece;
                    }


                    // A fresh list for each line keeps duplicates out only within that line.
                    List<Match3BoardElement> candidates = new List<Match3BoardElement>();

                    if (element01 != null)
                    {
                        GetNeighbourCandidates(element01, ref candidates);
                    }

                    if (element02 != null)
                    {
                        GetNeighbourCandidates(element02, ref candidates);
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
        /// For a row band, only neighbours in the piece's column are taken; for a column band, only
        /// those in its row. Neighbours already in candidates are not added again.
        /// </summary>
        protected void GetNeighbourCandidates(Match3BoardPiece piecePosition, ref List<Match3BoardElement> candidates)
        {
            int row = piecePosition.BoardPosition.row;
            int col = piecePosition.BoardPosition.col;


            if (destroyRow)
            {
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
            }
            else
            {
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

        /// <summary>
        /// Orders one row for destruction, starting from the element's own column and moving
        /// outward, taking the right cell before the left at each distance. Both walkers start on
        /// the same column, so duplicates are skipped. On a 7-column board with the element in
        /// column 3 the order is 3, 4, 2, 5, 1, 6, 0. The destroy passes then clear 3 and 4, then 2
        /// and 5, then 1 and 6, then 0.
        /// </summary>
        protected void SortRow(out List<Match3BoardElement> originalRow, int fromRowPosition)
        {
            List<Match3BoardElement> selectedRow = new List<Match3BoardElement>();
            int rowDestroyedElementPosition = BoardElement.BoardPosition.col;
            int rowForRight = fromRowPosition;

            for (int right = rowDestroyedElementPosition, left = rowDestroyedElementPosition;
                right < BoardElement.Board.NumColumns || left >= 0;
                right++, left--)

            {
                if (right < BoardElement.Board.NumColumns)
                {
                    Match3BoardElement rightTile = BoardElement.Board[rowForRight, right];
                    if (AffectedElements.Contains(rightTile) && !selectedRow.Contains(rightTile))
                    {
                        selectedRow.Add(rightTile);
                    }
                }

                if (left >= 0)
                {
                    Match3BoardElement leftTile = BoardElement.Board[rowForRight, left];
                    if (AffectedElements.Contains(leftTile) && !selectedRow.Contains(leftTile))
                    {
                        selectedRow.Add(leftTile);
                    }
                }
            }

            originalRow = selectedRow;
        }

        /// <summary>
        /// Uses the same walk down a column, taking the cell above before the one below. With the
        /// element in row 2 of a 5-row board the order is 2, 1, 3, 0, 4.
        /// </summary>
        protected void SortColumn(out List<Match3BoardElement> originalColumn, int fromColPosition)
        {
            List<Match3BoardElement> selectedColumn = new List<Match3BoardElement>();
            int colForBottom = fromColPosition;
            int columDestroyedElementPosition = BoardElement.BoardPosition.row;

            for (int top = columDestroyedElementPosition, bottom = columDestroyedElementPosition;
                top >= 0 || bottom < BoardElement.Board.NumRows;
                top--, bottom++)
            {
                if (top >= 0)
                {
                    Match3BoardElement topTile = BoardElement.Board[top, colForBottom];
                    if (AffectedElements.Contains(topTile) && !selectedColumn.Contains(topTile))
                    {
                        selectedColumn.Add(topTile);
                    }
                }

                if (bottom < BoardElement.Board.NumRows)
                {
                    Match3BoardElement bottomTile = BoardElement.Board[bottom, colForBottom];
                    if (AffectedElements.Contains(bottomTile) && !selectedColumn.Contains(bottomTile))
                    {
                        selectedColumn.Add(bottomTile);
                    }
                }
            }

            originalColumn = selectedColumn;
        }
    }
}
