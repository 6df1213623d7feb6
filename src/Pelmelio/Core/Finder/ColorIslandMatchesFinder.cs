/*
 * Groups matching tiles into connected islands by a depth-first walk over each board piece's
 * links, and reports each island that passes a rule as MatchData. FindMatches resets every tile's
 * match counts and then starts a search from each tile in rows 0 to BottomRow, column by column.
 * Results are appended to matchAdvancedData, and the counts are reset again at the end. During a
 * search the counts serve as visited marks: the start tile and each accepted neighbour get one,
 * and CheckMatch refuses a tile whose HasMatchCount is true.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pelmelio.Core.Finder
{
    public class ColorIslandMatchesFinder : AbstractMatchesFinder
    {
        /// <summary>
        /// When true, links to pieces more than one row or column away are ignored. When false,
        /// every non-null link is followed.
        /// </summary>
        public bool MatchWithAdjacentsOnly = true;

        public override bool FindMatches()
        {
            // CLEAR DATA
            matchAdvancedData.Clear();
            boardData.ApplyActionToAll(boardPiece =>
            {
                var tile = boardPiece.Tile;
                if (tile != null)
                {
                    tile.ResetMatchCountDirections();
                }
            }, true);

            // INIT RECURSIVE FIND
            int topRow = Mathf.Min(boardData.NumRows, boardData.BottomRow + 1);
            // Rows 0 up to BottomRow are scanned, capped by NumRows. For example, BottomRow 6 on a
            // 9-row board gives topRow 7, so rows 0 to 6 are scanned.
            for (var col = 0; col < boardData.NumColumns; ++col)
            {
                for (var row = 0; row < topRow; ++row)
                {
                    var boardPiece = boardData[row, col];
                    // Tiles gathered by an earlier search keep their count, so they yield no new
                    // island in this pass.
                    if (boardPiece.Tile != null)
                    {
                        var dataMatched = FindMatchesFromTile(boardPiece.Tile);
                        // merge it
                        if (dataMatched != null && dataMatched.Count > 0)
                        {
                            matchAdvancedData.AddRange(dataMatched);
                        }
                    }
                }
            }

            // CLEAN DATA
            boardData.ApplyActionToAll(boardPiece =>
            {
                // The second reset removes the visited marks left by the search, so they do not
                // affect later calls.
                var tile = boardPiece.Tile;
                if (tile != null)
                {
                    tile.ResetMatchCountDirections();
                }
            }, true);

            return MatchesFound();
        }

        /// <summary>
        /// Counts are not reset here, so tiles already marked, including those reached from an
        /// earlier tile in the list, yield nothing.
        /// </summary>
        public override List<MatchData> FindMatchesFromTiles(List<DefaultTile> pieces, bool enableSpecials = true)
        {
            List<MatchData> toReturn = new List<MatchData>();
            foreach (var tile in pieces)
            {
                toReturn.AddRange(FindMatchesFromTile(tile));
            }

            return toReturn;
        }

        public override List<MatchData> FindMatchesFromTile(DefaultTile tile)
        {
            var toReturn = new List<MatchData>();
            if (tile.BoardPiece != null && tile.BoardPiece.BoardPosition.row <= boardData.BottomRow && tile != null &&
                !tile.HasMatchCount())
            {
                var matches = new List<DefaultTile>();
                matches = FindRecursiveMatches(tile);
                if (matches != null && matches.Count > 0)
                {
                    bool matchApplied = false;
                    // Rules are tried in list order, and the first whose RuleCompleted returns
                    // true ends the loop. Its possibly modified list is stored in the MatchData.
                    // An island that no rule accepts stays marked.
                    for (int i = 0, c = rules.Count; i < c && !matchApplied; ++i)
                    {
                        var rule = rules[i];
                        matchApplied = rule.RuleCompleted(ref matches);
                        if (matchApplied)
                        {
                            var data = new MatchData();
                            data.rule = rule;
                            data.tiles = matches;
                            toReturn.Add(data);
                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// True when any rule pairs tileA with tileB and tileB is not yet marked.
        /// </summary>
        public override bool CheckMatch(DefaultTile tileA, DefaultTile tileB)
        {
            bool toReturn = false;
            if (tileA != null && tileB != null && rules != null && rules.Count > 0)
            {
                for (int i = 0, c = rules.Count; !toReturn && i < c; ++i)
                {
                    var rule = rules[i];
                    toReturn = rule.IsMatchWith(tileA, tileB) && !tileB.HasMatchCount();
                }
            }

            return toReturn;
        }

        public override void UpdateMatchCount(List<DefaultTile> newMatches)
        {
            // for island matches we won't refresh or do anything after every match, we'll wait to all matches
            // processed to after
        }

        public override void DestroyAllMatches(bool avoidSpecials = false)
        {
            matchAdvancedData.Clear();

            Debug.Log($"[ColorIslandMatchesFinder] DestroyAllMatches -> Destroy nothing");
        }

        /// <summary>
        /// MatchWithAdjacentsOnly is copied only when the other finder is a
        /// ColorIslandMatchesFinder.
        /// </summary>
        public override void InitWith(AbstractMatchesFinder other)
        {
            base.InitWith(other);

            if (other != null && other is ColorIslandMatchesFinder)
            {
                var otherFinder = (ColorIslandMatchesFinder)other;
                MatchWithAdjacentsOnly = otherFinder.MatchWithAdjacentsOnly;
            }
        }

        /// <summary>
        /// The neighbours are gathered and marked before fromTile is marked and before any
        /// recursion, so siblings cannot gather each other. Example: for tiles L, M, R in a row,
        /// starting at L gathers and marks M, then marks L. Recursing into M skips L and gathers R,
        /// giving L, M, R.
        /// </summary>
        public List<DefaultTile> FindRecursiveMatches(DefaultTile fromTile)
        {
            var toReturn = new List<DefaultTile>();
            var neighbours = GetValidNeighbours(fromTile);
            if (!fromTile.HasMatchCount())
            {
                fromTile.matchCount[0]++;
            }


            toReturn.Add(fromTile);
            if (neighbours != null && neighbours.Count > 0)
            {
                for (int i = 0, c = neighbours.Count; i < c; ++i)
                {
                    var tile = neighbours[i];
                    toReturn.AddRange(FindRecursiveMatches(tile));
                }
            }

            return toReturn;
        }

        public List<DefaultTile> GetValidNeighbours(DefaultTile fromTile)
        {
            var toReturn = new List<DefaultTile>();
            // try get neighbours from links (if any)
            if (fromTile != null)
            {
                Match3BoardPiece sourceBoardPiece = fromTile.BoardPiece;

                var links = sourceBoardPiece.links;
                // The link index is cast to LinkType. Only Bottom, Top, Left and Right map to
                // count slots 3, 1, 0 and 2. Any other link leaves the index at -1, so that tile
                // is not gathered even when it matches.
                for (var l = 0; l < links.Length; ++l)
                {
                    var boardPiece = links[l];

                    bool valid = false;
                    if (MatchWithAdjacentsOnly && boardPiece != null && sourceBoardPiece != null)
                    {
                        // For example, a link two columns away gives diffCol 2, which fails the
                        // adjacency test.
                        var diffCoords = boardPiece.BoardPosition - sourceBoardPiece.BoardPosition;
                        float diffCol = Mathf.Abs(diffCoords.col);
                        float diffRow = Mathf.Abs(diffCoords.row);
                        valid = diffCol <= 1 && diffRow <= 1;
                    }
                    else
                    {
                        valid = true;
                    }

                    if (boardPiece != null && valid)
                    {
                        if (boardPiece.BoardPosition.row <= boardData.BottomRow &&
                            CheckMatch(fromTile, boardPiece.Tile))
                        {
                            var neighbour = boardPiece.Tile;
                            var matchCountDirectionIndex = -1;
                            switch (((Match3BoardPiece.LinkType)l))
                            {
                                case Match3BoardPiece.LinkType.Bottom:
                                    matchCountDirectionIndex = 3;
                                    break;
                                case Match3BoardPiece.LinkType.Top:
                                    matchCountDirectionIndex = 1;
                                    break;
                                case Match3BoardPiece.LinkType.Left:
                                    matchCountDirectionIndex = 0;
                                    break;
                                case Match3BoardPiece.LinkType.Right:
                                    matchCountDirectionIndex = 2;
                                    break;
                            }

                            if (matchCountDirectionIndex != -1)
                            {
                                // Marking the neighbour here keeps later checks from gathering it
                                // a second time.
                                neighbour.matchCount[matchCountDirectionIndex]++;
                                toReturn.Add(neighbour);
                            }
                        }
                    }
                }
            }

            return toReturn;
        }
    }
}
