/*
 * Finds colour matches on a match-3 board by growing them outward from single tiles. A single-tile
 * search walks the tile's column and row until the first tile that no rule accepts, then tries the
 * four 2x2 squares the tile can corner. The first rule, in base rule order, that the collected
 * tiles complete claims them, and everything found is merged into one match. The scratch batches
 * and the per-tile result list are fields that every search reuses, so searches clear them first
 * and callers copy results out before starting another. FindMatches runs this from every board
 * tile and then merges overlapping matches; FindMatchesFromTiles does the same for a given set
 * without merging. The possible-move code swaps a tile with each neighbour, searches, swaps back
 * and stores the hits on the tile, while older row, column and square scanners write straight into
 * matchAdvancedData.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Utils;
using UnityEngine;
using Pelmelio.Core.Types;
using BoardComponents;
using Pelmelio.LevelSystem;
using Pelmelio.Core.Manager;

namespace Pelmelio.Core.Finder
{

    /// <summary>
    /// All search state lives in instance fields, so starting a new search clears the batches and
    /// the result list left by the previous one.
    /// </summary>
    public class MatchesFinderByTiles : AbstractMatchesFinder
    {
        /// <summary>
        /// Every tile linked to the start tile by the row and column passes, or the current run or
        /// 2x2 block in the older scanners. Rules receive it by ref, so a rule may change or
        /// replace it. After InitWith it is the same list object as the other finder's.
        /// </summary>
        protected List<DefaultTile> matchesBatch = new List<DefaultTile>();
        /// <summary>
        /// Tiles reached by the horizontal pass plus the start tile; sorted by column before the
        /// Left/Right counts are written.
        /// </summary>
        protected List<DefaultTile> matchesRowBatch = new List<DefaultTile>();
        /// <summary>
        /// Tiles reached by the vertical pass plus the start tile; sorted by row before the Up/Down
        /// counts are written.
        /// </summary>
        protected List<DefaultTile> matchesColumnBatch = new List<DefaultTile>();
        /// <summary>
        /// Start tile plus the quadrant neighbours matched so far; four entries mean a complete 2x2
        /// block.
        /// </summary>
        protected List<DefaultTile> matchesSquareBatch = new List<DefaultTile>();
        /// <summary>
        /// Runs of two or more tiles gathered for one row or column by the older scanners; cleared
        /// at the start of each line.
        /// </summary>
        protected List<List<DefaultTile>> listOfLists = new List<List<DefaultTile>>();
        /// <summary>
        /// Reversed copy of the base rules. Loops that walk it from the last index down therefore
        /// try rules in base order, and the earliest base rule wins.
        /// </summary>
        protected List<MatchRuleBase> testRules = new List<MatchRuleBase>();
        /// <summary>
        /// Results of the latest single-tile search. Callers receive this same list instance, so
        /// the next search empties what they hold unless they copied it.
        /// </summary>
        private List<MatchData> matchesDataFromTile;
        protected bool initialized = false;
        /// <summary>
        /// Read from Board once in Init and not refreshed afterwards.
        /// </summary>
        protected int NumColumns;
        protected int NumRows;

        /// <summary>
        /// Reused for each quadrant check and cleared at its start; holds up to three neighbour
        /// tiles, some possibly null.
        /// </summary>
        private List<DefaultTile> neighbours = new List<DefaultTile>();

        private List<MatchData> listOfMatchesBatch = new List<MatchData>();

        /// <summary>
        /// One-time setup guarded by initialized. It must run before any search that reads
        /// testRules, the batches or the cached board size. The three search entry points call it
        /// themselves.
        /// </summary>
        protected void Init()
        {
            if (!initialized)
            {
                // These replace the lists created by the field initialisers, so a list shared
                // earlier through InitWith stops being shared here if Init runs afterwards.
                matchesBatch = new List<DefaultTile>();

                matchesRowBatch = new List<DefaultTile>();
                matchesColumnBatch = new List<DefaultTile>();
                matchesSquareBatch = new List<DefaultTile>();

                matchesDataFromTile = new List<MatchData>();
                // Copy first, so reversing does not reorder the base rules list. Example: base
                // rules [R0, R1, R2] give testRules [R2, R1, R0], and a loop from index 2 down
                // tries R0 first.
                testRules = new List<MatchRuleBase>(rules);
                testRules.Reverse();

                // Cached so the square and line scans can bound their neighbour lookups without
                // asking the board each time.
                NumColumns = Board.NumColumns;
                NumRows = Board.NumRows;
                initialized = true;
            }
        }

        /// <summary>
        /// Whole-board search. It resets directional counts, runs the single-tile search from every
        /// tile, keeps each distinct match once, merges overlapping matches and raises the found
        /// event. It returns whether any match is left after merging.
        /// </summary>
        public override bool FindMatches()
        {
            if (!initialized)
            {
                Init();
            }
            // Results from the previous search are dropped here, since matchAdvancedData
            // accumulates across the loop below.
            matchAdvancedData.Clear();

            matchesBatch.Clear();
            matchesColumnBatch.Clear();
            matchesRowBatch.Clear();
            matchesSquareBatch.Clear();
            // Clears every tile's directional counts, so counts written during this search are not
            // mixed with those from an earlier one.
            boardData.ApplyActionToAll((Match3BoardPiece boardPiece) =>
            {
                DefaultTile tile = boardPiece.Tile;
                if (tile != null)
                {
                    tile.ResetMatchCountDirections();
                }
            }, true);

            // The board is walked through Match3BoardGameLogic's current board data. The count
            // reset above walked boardData.
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((Match3BoardPiece piece) =>
            {
                if (piece != null && piece.Tile != null)
                {
                    // The returned list is the shared matchesDataFromTile, which the next
                    // iteration clears, so its entries are copied into matchAdvancedData now.
                    List<MatchData> matchesFromCurrentTile = FindMatchesFromTile(piece.Tile);
                    foreach (MatchData matchData in matchesFromCurrentTile)
                    {
                        // A match reached from several start tiles is kept once, as far as
                        // List.Contains (MatchData equality) treats the entries as equal.
                        if (!matchAdvancedData.Contains(matchData))
                        {
                            matchAdvancedData.Add(matchData);
                        }
                    }
                }
            }, true);

            if (matchAdvancedData.Count > 0)
            {
                // Passed by ref: after the call matchAdvancedData refers to the new merged list,
                // and the old list object has been emptied.
                FilterAllMatches(ref matchAdvancedData);
                // The event fires only when something was found, and after merging, so listeners
                // see the merged matches.
                RaiseOnBoardMatchesFound();
            }

            return matchAdvancedData.Count > 0;
        }

        /// <summary>
        /// Runs the single-tile search from each given tile instead of the whole board and returns
        /// matchAdvancedData itself. The returned list is the base field, so a later search clears
        /// it.
        /// </summary>
        public override List<MatchData> FindMatchesFromTiles(List<DefaultTile> pieces, bool enableSpecials = true)
        {
            if (!initialized)
            {
                Init();
            }
            matchAdvancedData.Clear();

            matchesBatch.Clear();
            matchesColumnBatch.Clear();
            matchesRowBatch.Clear();
            matchesSquareBatch.Clear();

            // Turns combined-special rules on or off for this search. The flag is not restored
            // afterwards, so it stays in effect for later searches by this finder.
            foreach (MatchRuleBase rule in testRules)
            {
                if (rule is ComboMatchRuleTilesCombined)
                    (rule as ComboMatchRuleTilesCombined).active = enableSpecials;
            }
            // Resets the counts on the whole board, not just the given tiles, since the line
            // passes also write counts on neighbouring tiles.
            boardData.ApplyActionToAll((Match3BoardPiece boardPiece) =>
            {
                DefaultTile tile = boardPiece.Tile;
                if (tile != null)
                {
                    tile.ResetMatchCountDirections();
                }
            }, true);

            // A null entry produces no match, because the line and square checks both return early
            // on a null tile.
            foreach (DefaultTile piece in pieces)
            {
                List<MatchData> matchesFromCurrentTile = FindMatchesFromTile(piece);
                foreach (MatchData matchData in matchesFromCurrentTile)
                {
                    if (!matchAdvancedData.Contains(matchData))
                    {
                        matchAdvancedData.Add(matchData);
                    }
                }
            }
            // Unlike FindMatches, overlapping matches are not merged here, so two matches sharing
            // tiles stay separate entries.
            if (matchAdvancedData.Count > 0)
            {
                RaiseOnBoardMatchesFound();
            }

            return matchAdvancedData;
        }

        /// <summary>
        /// Writes, for each tile in a line, how many tiles of that line lie before and after it in
        /// list order. Example: a vertical list of 3 gives Up/Down 0/2, 1/1 and 2/0; a horizontal
        /// list sets Left/Right the same way. The list must already be in board order for the
        /// counts to mean positions.
        /// </summary>
        public void UpdateMatchCount(List<DefaultTile> newMatches, bool isVerticalPass)
        {
            if (isVerticalPass)
            {
                for (int i = 0; i < newMatches.Count; i++)
                {
                    newMatches[i].matchCount[(int) MatchConnectType.Up] = i;
                    newMatches[i].matchCount[(int) MatchConnectType.Down] = (newMatches.Count - 1) - i;
                }
            }
            else
            {
                for (int i = 0; i < newMatches.Count; i++)
                {
                    newMatches[i].matchCount[(int) MatchConnectType.Left] = i;
                    newMatches[i].matchCount[(int) MatchConnectType.Right] = (newMatches.Count - 1) - i;
                }
            }
        }

        /// <summary>
        /// Two distinct, matchable tiles match when their colours are equal. A null tile, the same
        /// tile twice, or an unmatchable tile gives false.
        /// </summary>
        public override bool CheckMatch(DefaultTile tileA, DefaultTile tileB)
        {
            return tileA != null &&
                   tileB != null &&
                   tileA != tileB &&
                   tileA.CanBeMatched &&
                   tileB.CanBeMatched &&
                   tileA.TileColor == tileB.TileColor;
        }

        /// <summary>
        /// Defers entirely to the base implementation.
        /// </summary>
        protected override MatchData CollectNewFoundMatch(List<DefaultTile> matchedTiles, MatchRuleBase rule)
        {
            MatchData mData = base.CollectNewFoundMatch(matchedTiles, rule);
            return mData;
        }
        /// <summary>
        /// Single-tile search: line passes, then square passes, then the merge. It returns the
        /// shared matchesDataFromTile, which holds at most one match after the merge, or stays
        /// empty.
        /// </summary>
        public override List<MatchData> FindMatchesFromTile(DefaultTile tile)
        {
            if (!initialized)
            {
                Init();
            }

            if (tile != null)
            {
                // Only the start tile is reset here. The board-wide reset is done by the callers
                // that sweep several tiles.
                tile.ResetMatchCountDirections();
            }
            matchesDataFromTile.Clear();

            matchesBatch.Clear();
            matchesColumnBatch.Clear();
            matchesRowBatch.Clear();
            matchesSquareBatch.Clear();
            
            // The order matters. The line pass adds its match to matchesDataFromTile first, the
            // square pass appends to the same list, and CleanAndSortMatches then fuses them.
            CheckTotalMatchesFromBoardTile(tile);
            CheckForSquareMatches(tile);
            CleanAndSortMatches();

            return matchesDataFromTile;
        }
        /// <summary>
        /// When a search found two or more matches, they are replaced by one match holding the
        /// union of their tiles under the best rule among them. Zero or one match is left as it is.
        /// Example: line {A,B,C} plus square {A,D,E,F} becomes one match {A,B,C,D,E,F}.
        /// </summary>
        public virtual void CleanAndSortMatches()
        {
            List<DefaultTile> fullTiles = new List<DefaultTile>();

            MatchRuleBase bestRuleToMatch = null;
            MatchData nMatch = new MatchData();

            // The null check guards the case where Init has not yet created the list.
            if (matchesDataFromTile != null && matchesDataFromTile.Count > 1)
            {
                bestRuleToMatch = GetBestRuleOfMatches(matchesDataFromTile);
                foreach (MatchData mData in matchesDataFromTile)
                {
                    foreach (DefaultTile tile in mData.tiles)
                    {
                        if (!fullTiles.Contains(tile))
                        {
                            fullTiles.Add(tile);
                        }
                    }
                    // This is rebuilt on every iteration from the growing set, so after the loop
                    // it holds the union of all matches in first-seen order.
                    nMatch.tiles = new List<DefaultTile>(fullTiles);
                    nMatch.rule = bestRuleToMatch;

                }
                matchesDataFromTile.Clear();
                matchesDataFromTile.Add(nMatch);
            }
        }

        /// <summary>
        /// True when any directional count exceeds 2, meaning at least three other tiles lie on one
        /// side of this tile in a line. Example: in a row of four the first tile has Right = 3,
        /// giving true; a row of three tops out at 2, giving false.
        /// </summary>
        protected bool HasLinearMatch(DefaultTile tile)
        {
            bool hasMatch = false;
            int upCount = tile.matchCount[(int)MatchConnectType.Up];
            int downCount = tile.matchCount[(int)MatchConnectType.Down];
            int lftCount = tile.matchCount[(int)MatchConnectType.Left];
            int rgChCount = tile.matchCount[(int)MatchConnectType.Right];

            if (upCount > 2 || downCount > 2 || lftCount > 2 || rgChCount > 2)
            {
                hasMatch = true;
            }
            return hasMatch;
        }
        /// <summary>
        /// Puts the row and column batches from the line passes into board order and then writes
        /// their counts. The column batch is sorted by ascending row and the row batch by ascending
        /// column, so list index matches board position.
        /// </summary>
        public override void UpdateMatchCount(List<DefaultTile> newMatches)
        {
            if (matchesColumnBatch.Count > 0)
            {
                matchesColumnBatch.Sort((DefaultTile tileA, DefaultTile tileB) =>
                {
                    if (tileA.BoardPiece.BoardPosition.row > tileB.BoardPiece.BoardPosition.row)
                    {
                        return 1;
                    }
                    return -1;
                });
            }

            if (matchesRowBatch.Count > 0)
            {
                matchesRowBatch.Sort((DefaultTile tileA, DefaultTile tileB) =>
                {
                    if (tileA.BoardPiece.BoardPosition.col > tileB.BoardPiece.BoardPosition.col)
                    {
                        return 1;
                    }
                    return -1;
                });
            }

            // Row and column write different direction slots, so the start tile, which is in both
            // batches, keeps all four counts.
            UpdateMatchCount(matchesRowBatch, false);
            UpdateMatchCount(matchesColumnBatch, true);
        }

        /// <summary>
        /// After the base setup, this finder uses the other finder's matchesBatch list object, so
        /// changes made through either finder show up in both.
        /// </summary>
        public override void InitWith(AbstractMatchesFinder other)
        {
            base.InitWith(other);
            if (other != null && other is MatchesFinderByTiles)
            {
                MatchesFinderByTiles otherMatchesFinder = (MatchesFinderByTiles)other;
                matchesBatch = otherMatchesFinder.matchesBatch;
            }
        }
        #region Filtering
        /// <summary>
        /// For each match, gathers every match that shares a tile with it and unites their tiles
        /// under the best rule among them. A group whose tiles overlap nothing already kept is
        /// added as new; otherwise its tiles are added to the first kept match that overlaps it,
        /// which keeps the better of the two rules.
        /// The caller's list is cleared and then replaced by the filtered list through ref.
        /// </summary>
        protected void FilterAllMatches(ref List<MatchData> matchesCollection)
        {
            List<MatchData> matchesFiltered = new List<MatchData>();
            for (int i = 0; i < matchesCollection.Count; i++)
            {
                MatchData currentMatchData = matchesCollection[i];
                // The current match's own tiles are in the collection, so when it has any tiles
                // the result includes the current match itself and is never empty.
                List<MatchData> matchesWithCurrentTile = GetMatchesWithTiles(matchesCollection, currentMatchData.tiles);

                if (matchesWithCurrentTile.Count > 0)
                {
                    List<DefaultTile> newTiles = new List<DefaultTile>();
                    // The merged group takes the rule that comes earliest in base order among its
                    // members.
                    MatchRuleBase newRule = GetBestRuleOfMatches(matchesWithCurrentTile);
                    foreach (MatchData mData in matchesWithCurrentTile)
                    {
                        foreach (DefaultTile tile in mData.tiles)
                        {
                            if (!newTiles.Contains(tile))
                            {
                                newTiles.Add(tile);
                            }
                        }
                    }

                    // Example: M1 {A,B,C}, M2 {C,D,E}, M3 {X,Y,Z}. At i=0, M1 and M2 form
                    // {A,B,C,D,E}, which is kept as new. At i=1 the same union overlaps it and is
                    // folded in. At i=2, {X,Y,Z} is kept as new, leaving two matches.
                    if (CanAddMatchAt(matchesFiltered, newTiles))
                    {
                        MatchData newMatch = new MatchData();
                        newMatch.tiles = newTiles;
                        newMatch.rule = newRule;
                        matchesFiltered.Add(newMatch);
                    }
                    else
                    {
                        // Chains are absorbed too. M1 {A,B}, M2 {B,C}, M3 {C,D} give {A,B,C} at
                        // i=0, and at i=1 the group {A,B,C,D} is folded into it, adding D.
                        UpdateTilesInMatch(matchesFiltered, newTiles);
                        MatchData keptMatch = GetMatchesWithTiles(matchesFiltered, newTiles)[0];
                        // The temporary entry carries only newRule, so the comparison is between
                        // the kept rule and the new one.
                        keptMatch.rule = GetBestRuleOfMatches(new List<MatchData> { keptMatch, new MatchData { rule = newRule } });
                    }
                }
            }
            matchesCollection.Clear();
            matchesCollection = matchesFiltered;
        }

        /// <summary>
        /// Adds any missing tiles to the first match that shares a tile with the list; nothing
        /// changes when no match shares a tile.
        /// </summary>
        protected void UpdateTilesInMatch(List<MatchData> matchesData, List<DefaultTile> tiles)
        {
            List<MatchData> matchesContainedOnTiles = GetMatchesWithTiles(matchesData, tiles);

            if (matchesContainedOnTiles.Count > 0)
            {
                MatchData currentMatch = matchesContainedOnTiles[0];
                foreach (DefaultTile tile in tiles)
                {
                    if (!currentMatch.tiles.Contains(tile))
                    {
                        currentMatch.tiles.Add(tile);
                    }
                }
            }
        }

        /// <summary>
        /// Selects matches whose first tile reports IsMatchWith for the given tile. Each match must
        /// have at least one tile, since tiles[0] is read.
        /// </summary>
        public List<MatchData> GetMatchesOfTile(List<MatchData> matchesData, DefaultTile tile)
        {
            List<MatchData> matches = new List<MatchData>();
            foreach (MatchData mD in matchesData)
            {
                if (mD.tiles[0].IsMatchWith(tile))
                {
                    if (!matches.Contains(mD))
                    {
                        matches.Add(mD);
                    }
                }

            }
            return matches;
        }

        /// <summary>
        /// True only when none of the tiles appear in any of the given matches; an empty match list
        /// gives true.
        /// </summary>
        protected bool CanAddMatchAt(List<MatchData> matches, List<DefaultTile> tiles)
        {
            foreach (MatchData matchData in matches)
            {
                foreach (DefaultTile tile in tiles)
                {
                    if (matchData.tiles.Contains(tile))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks testRules from start to end and overwrites the result at each rule used by some
        /// match, so the last hit wins. That last hit is the rule earliest in base order. Example:
        /// testRules [R2, R1, R0] with matches using R2 and R1 returns R1. It returns null for an
        /// empty list or when no match uses a known rule.
        /// </summary>
        public MatchRuleBase GetBestRuleOfMatches(List<MatchData> matchesData)
        {
            MatchRuleBase ruleToReturn = null;
            for (int i = 0; i < testRules.Count; i++)
            {
                MatchRuleBase ruleToTest = testRules[i];
                foreach (MatchData mMatch in matchesData)
                {
                    if(mMatch.rule == ruleToTest)
                    {
                        ruleToReturn = mMatch.rule;
                        break;
                    }
                }
            }
            return ruleToReturn;
        }
        /// <summary>
        /// Result order follows the tiles in tileList first, then the order of matchesData; a match
        /// found through several tiles appears once.
        /// </summary>
        protected List<MatchData> GetMatchesWithTiles(List<MatchData> matchesData, List<DefaultTile> tileList)
        {
            List<MatchData> matchesWithTile = new List<MatchData>();
            foreach (DefaultTile tile in tileList)
            {
                foreach (MatchData matchData in matchesData)
                {
                    if (matchData.tiles.Contains(tile))
                    {
                        if (!matchesWithTile.Contains(matchData))
                        {
                            matchesWithTile.Add(matchData);
                        }
                    }
                }
            }

            return matchesWithTile;

        }
        #endregion

        #region Square.
        /// <summary>
        /// Checks one of the four 2x2 blocks that have the tile as a corner. Zone 0 uses left,
        /// down-left and the cell at row-1; zone 1 uses left, up-left and row+1; zone 2 and zone 3
        /// are the same with right. The matched tiles accumulate in matchesSquareBatch.
        /// </summary>
        protected void CheckSquareFromBoardPiece(DefaultTile checkingTile, int zone)
        {
            Match3BoardPiece checkingBoardPiece = checkingTile.BoardPiece;
            DefaultTile adjacent1 = null;
            DefaultTile adjacent2 = null;
            DefaultTile adjacent3 = null;
            neighbours.Clear();
            int row = checkingBoardPiece.BoardPosition.row;
            int col = checkingBoardPiece.BoardPosition.col;

            // -1 marks a side that falls off the board. Its neighbour stays null and fails the
            // match test below.
            int leftPos = col - 1 >= 0 ? col - 1 : -1;
            int rightPos = col + 1 < NumColumns ? col + 1 : -1;
            int downPos = row - 1 >= 0 ? row - 1 : -1;
            int upPos = row + 1 < NumRows ? row + 1 : -1;


            if (zone == 0)          // pieces to the left
            {
                if (leftPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece1 = Board[row, leftPos];
                    adjacent1 = adjacentboardPiece1.Tile;
                }
                if (leftPos != -1 && downPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece2 = Board[downPos, leftPos];
                    adjacent2 = adjacentboardPiece2.Tile;
                }
                if (downPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece3 = Board[downPos, col];
                    adjacent3 = adjacentboardPiece3.Tile;
                }
            }
            else if (zone == 1)     // pieces to the left
            {
                if (leftPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece1 = Board[row, leftPos];
                    adjacent1 = adjacentboardPiece1.Tile;
                }
                if (leftPos != -1 && upPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece2 = Board[upPos, leftPos];
                    adjacent2 = adjacentboardPiece2.Tile;
                }
                if (upPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece3 = Board[upPos, col];
                    adjacent3 = adjacentboardPiece3.Tile;
                }
            }
            else if (zone == 2)     //pieces on the right
            {
                if (rightPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece1 = Board[row, rightPos];
                    adjacent1 = adjacentboardPiece1.Tile;
                }
                if (rightPos != -1 && downPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece2 = Board[downPos, rightPos];
                    adjacent2 = adjacentboardPiece2.Tile;
                }
                if (downPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece3 = Board[downPos, col];
                    adjacent3 = adjacentboardPiece3.Tile;
                }
            }
            else if (zone == 3)     //pieces on the right
            {
                if (rightPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece1 = Board[row, rightPos];
                    adjacent1 = adjacentboardPiece1.Tile;
                }
                if (rightPos != -1 && upPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece2 = Board[upPos, rightPos];
                    adjacent2 = adjacentboardPiece2.Tile;
                }
                if (upPos != -1)
                {
                    Match3BoardPiece adjacentboardPiece3 = Board[upPos, col];
                    adjacent3 = adjacentboardPiece3.Tile;
                }
            }
            // The start tile counts as the first of the four, so three successful neighbours make
            // a full square.
            if (!matchesSquareBatch.Contains(checkingTile))
            {
                matchesSquareBatch.Add(checkingTile);
            }

            neighbours.Add(adjacent1);
            neighbours.Add(adjacent2);
            neighbours.Add(adjacent3);
            // Stops at the first neighbour that no rule accepts, and a null neighbour also stops
            // it. A block therefore reaches four entries only when all three neighbours match.
            foreach (DefaultTile tile in neighbours)
            {
                if (!CheckMatchFromTile(checkingTile, tile, true, true))
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Line pass from one tile. It walks the column toward row 0 and then toward the last row,
        /// then the row toward column 0 and then the last column, and each walk stops at the first
        /// tile no rule accepts. Example: start S at (2,2) with matching (1,2), (3,2) and (2,3)
        /// gives matchesBatch [S,(1,2),(3,2),(2,3)], so S gets Up 1, Down 1, Left 0 and Right 1. It
        /// returns null for a missing, inactive or unmatchable start tile.
        /// </summary>
        protected List<MatchData> CheckTotalMatchesFromBoardTile(DefaultTile checkingTile, bool simulation = false)
        {
            if (checkingTile == null || !checkingTile.activeForMatch || !checkingTile.canBeMatched)
                return null;

            Match3BoardPiece omnipiece = checkingTile.BoardPiece;

            // The start tile goes into all three batches, so it is counted in both the row and the
            // column and is offered to the rules with the rest.
            if (!matchesBatch.Contains(checkingTile))
            {
                matchesBatch.Add(checkingTile);
            }
            if (!matchesColumnBatch.Contains(checkingTile))
            {
                matchesColumnBatch.Add(checkingTile);
            }
            if (!matchesRowBatch.Contains(checkingTile))
            {
                matchesRowBatch.Add(checkingTile);
            }

            // The walks go outward from the start tile, so only the contiguous stretch on each
            // side is collected.
            if (omnipiece.BoardPosition.row > 0)
            {
                for (int i = omnipiece.BoardPosition.row - 1; i >= 0; i--)
                {
                    DefaultTile tileToTest = boardData[i, omnipiece.BoardPosition.col].Tile;
                    // Vertical walks route accepted tiles into the column batch; the horizontal
                    // walks below use the row batch.
                    if (!CheckMatchFromTile(checkingTile, tileToTest, true, false, simulation))
                    {
                        break;
                    }
                }
            }
            if (omnipiece.BoardPosition.row < NumRows)
            {
                for (int i = omnipiece.BoardPosition.row + 1; i < NumRows; i++)
                {
                    DefaultTile tileToTest = boardData[i, omnipiece.BoardPosition.col].Tile;
                    if (!CheckMatchFromTile(checkingTile, tileToTest, true, false, simulation))
                    {
                        break;
                    }
                }
            }

            if (omnipiece.BoardPosition.col > 0)
            {
                for (int i = omnipiece.BoardPosition.col - 1; i >= 0; i--)
                {
                    DefaultTile tileToTest = boardData[omnipiece.BoardPosition.row, i].Tile;
                    if (!CheckMatchFromTile(checkingTile, tileToTest, false, false, simulation))
                    {
                        break;
                    }
                }
            }
            if (omnipiece.BoardPosition.col < NumColumns)
            {
                for (int i = omnipiece.BoardPosition.col + 1; i < NumColumns; i++)
                {
                    DefaultTile tileToTest = boardData[omnipiece.BoardPosition.row, i].Tile;
                    if (!CheckMatchFromTile(checkingTile, tileToTest, false, false, simulation))
                    {
                        break;
                    }
                }
            }
            // Sorts the row and column batches and writes directional counts on their tiles before
            // any rule inspects the tiles.
            UpdateMatchCount(matchesBatch);

            // The combined cross of row and column tiles is offered to the rules as one set.
            CollectMatches(true);
            // The batches are emptied here, but the recorded match keeps its own copy of the
            // tiles.
            matchesBatch.Clear();
            matchesColumnBatch.Clear();
            matchesRowBatch.Clear();
            return matchesDataFromTile;
        }

        /// <summary>
        /// Tests one target tile against the start tile using the rules in base order and files it
        /// into the batches on the first rule that accepts it. It returns false for a null or
        /// unmatchable target or when no rule accepts, which tells the caller's walk to stop.
        /// </summary>
        protected bool CheckMatchFromTile(DefaultTile currentTile, DefaultTile targetTile, bool isVerticalPass, bool isSquarePass = false, bool simulation = false)
        {
            if (targetTile == null || !targetTile.CanBeMatched)
            {
                return false;
            }
            bool canContinue = false;
            int i = testRules.Count - 1;
            MatchRuleBase mRule = null;
            for (; i >= 0; i--)
            {
                mRule = testRules[i];
                bool isMatch = false;

                // In simulation mode the combined-special rule is asked whether the pair could be
                // matched, instead of whether it is matched now.
                if (simulation && mRule is ComboMatchRuleTilesCombined)
                {
                    isMatch = (mRule as ComboMatchRuleTilesCombined).CanBeMatched(currentTile, targetTile);
                }
                else
                {
                    isMatch = mRule.IsMatchWith(currentTile, targetTile);
                }

                if (isMatch)
                {
                    canContinue = true;
                    // Square passes keep their tiles out of matchesBatch, so a square check does
                    // not grow the line cross.
                    if (!isSquarePass && !matchesBatch.Contains(targetTile))
                    {
                        matchesBatch.Add(targetTile);
                    }
                    if (isSquarePass && !matchesSquareBatch.Contains(targetTile))
                    {
                        matchesSquareBatch.Add(targetTile);
                    }
                    else if (isVerticalPass && !matchesColumnBatch.Contains(targetTile))
                    {
                        matchesColumnBatch.Add(targetTile);
                    }
                    else if (!matchesRowBatch.Contains(targetTile))
                    {
                        matchesRowBatch.Add(targetTile);
                    }
                    // Only the first accepting rule is applied.
                    break;
                }
            }
            return canContinue;
        }


        /// <summary>
        /// Runs the four quadrant checks around the tile and records every complete block as a
        /// square match in matchesDataFromTile. The tile can corner up to four blocks, so up to
        /// four square matches may be added. It returns null for a null tile, otherwise the shared
        /// result list.
        /// </summary>
        public List<MatchData> CheckForSquareMatches(DefaultTile tile)
        {
            if (tile == null)
                return null;

            matchesSquareBatch.Clear();

            CheckSquareFromBoardPiece(tile, 0);
            // Four entries means the start tile and all three neighbours of this quadrant were
            // accepted.
            if (matchesSquareBatch.Count >= 4)
            {
                CollectSquareMatches();
            }
            // Cleared between quadrants, so tiles from one block never count toward the next.
            matchesSquareBatch.Clear();
            CheckSquareFromBoardPiece(tile, 1);
            if (matchesSquareBatch.Count >= 4)
            {
                CollectSquareMatches();
            }
            matchesSquareBatch.Clear();
            CheckSquareFromBoardPiece(tile, 2);
            if (matchesSquareBatch.Count >= 4)
            {
                CollectSquareMatches();
            }
            matchesSquareBatch.Clear();
            CheckSquareFromBoardPiece(tile, 3);
            if (matchesSquareBatch.Count >= 4)
            {
                CollectSquareMatches();
            }

            matchesSquareBatch.Clear();

            return matchesDataFromTile;
        }
        /// <summary>
        /// Gives matchesBatch to the rules in base order and records a match for the first rule
        /// reporting it complete. When no rule completes, nothing is recorded.
        /// </summary>
        protected void CollectMatches(bool isVerticalPass)
        {
            int i = testRules.Count - 1;
            MatchRuleBase mRule = null;
            for (; i >= 0; i--)
            {
                mRule = testRules[i];
                if (mRule.RuleCompleted(ref matchesBatch))
                {
                    CollectNewFoundMatchesFromTile(matchesBatch, isVerticalPass, mRule);
                    break;
                }
            }
        }

        /// <summary>
        /// Records a match with a copy of the tiles, so clearing or reusing the batch afterwards
        /// leaves the recorded tiles intact.
        /// </summary>
        protected void CollectNewFoundMatchesFromTile(List<DefaultTile> newMatches, bool isVerticalPass, MatchRuleBase rule)
        {
            MatchData mData = new MatchData();
            mData.rule = rule;
            mData.tiles = new List<DefaultTile>(newMatches);
            matchesDataFromTile.Add(mData);
        }

        /// <summary>
        /// Same rule selection as CollectMatches, but over the square batch; the match is recorded
        /// with square counts into matchesDataFromTile.
        /// </summary>
        protected void CollectSquareMatches()
        {
            int i = testRules.Count - 1;
            MatchRuleBase mRule = null;
            for (; i >= 0; i--)
            {
                mRule = testRules[i];
                if (mRule.RuleCompleted(ref matchesSquareBatch))
                {
                    CollectQuadNewFoundMatches(matchesSquareBatch, mRule, matchesDataFromTile);
                    break;
                }
            }
        }
        #endregion
        #region old
        /// <summary>
        /// Board sweep for 2x2 blocks whose top-left tile is at each cell. Complete blocks go into
        /// matchAdvancedData under the first rule in base order that the block completes.
        /// </summary>
        protected void CheckSquareMatches()
        {
            for (int rowIndex = 0; rowIndex < boardData.NumRows; rowIndex++)
            {
                for (int colIndex = 0; colIndex < boardData.NumColumns; colIndex++)
                {
                    if (boardData[rowIndex, colIndex] == null)
                    {
                        continue;
                    }
                    CheckForSquareMatches(boardData[rowIndex, colIndex]);
                    // The overload below leaves matchesBatch with four tiles only for a full
                    // same-colour block and empties it otherwise.
                    if (matchesBatch.Count >= 4)
                    {
                        // A fresh reversed copy is built per block, so this path works even before
                        // Init has filled testRules.
                        List<MatchRuleBase> rulesReversed = new List<MatchRuleBase>(rules);
                        rulesReversed.Reverse();
                        int i = rulesReversed.Count - 1;
                        MatchRuleBase mRule = null;
                        for (; i >= 0; i--)
                        {
                            mRule = rulesReversed[i];
                            if (mRule.RuleCompleted(ref matchesBatch))
                            {
                                CollectQuadNewFoundMatches(matchesBatch, mRule, matchAdvancedData);
                                break;
                            }
                        }
                    }
                    // Cleared after each cell, so a block's tiles are never carried into the next
                    // cell's check.
                    matchesBatch.Clear();
                }
            }
        }

        /// <summary>
        /// Column scanner that finds vertical runs with CheckMatch2. Runs ended inside a column are
        /// collected by CheckMatch2 directly; runs cut off by an empty cell or by the column end
        /// are gathered in listOfLists and checked here.
        /// </summary>
        protected void CheckVerticalMatches()
        {
            DefaultTile prevTile = null;
            // Scanning stops after the board's bottom row or at the grid's last row, whichever
            // comes first.
            int rCount = Mathf.Min(boardData.NumRows, boardData.BottomRow + 1);
            for (int colIndex = 0; colIndex < boardData.NumColumns; colIndex++)
            {
                listOfLists.Clear();
                prevTile = null;
                for (int rowIndex = 0; rowIndex < rCount; rowIndex++)
                {
                    DefaultTile tile = boardData[rowIndex, colIndex].Tile;
                    // An empty cell ends the current run. A run of two or more is saved as a copy
                    // before the batch is cleared.
                    if (tile == null)
                    {
                        if (matchesBatch.Count > 1)
                        {
                            List<DefaultTile> newList = new List<DefaultTile>(matchesBatch);
                            listOfLists.Add(newList);
                        }
                        matchesBatch.Clear();
                        continue;
                    }
                    CheckMatch2(tile, ref prevTile, true);
                }
                // The tail run is added as the live matchesBatch list, not a copy. It is still
                // filled while the rules below read it, because the batch is cleared only after
                // that.
                if (matchesBatch.Count > 1)
                {
                    listOfLists.Add(matchesBatch);
                }

                List<MatchRuleBase> rulesReversed = new List<MatchRuleBase>(rules);
                rulesReversed.Reverse();
                for (int elementIndex = 0; elementIndex < listOfLists.Count; elementIndex++)
                {
                    int i = rulesReversed.Count - 1;
                    MatchRuleBase mRule = null;
                    for (; i >= 0; i--)
                    {
                        mRule = rulesReversed[i];
                        List<DefaultTile> elementList = listOfLists[elementIndex];
                        if (mRule.RuleCompleted(ref elementList))
                        {
                            CollectNewFoundMatches(listOfLists[elementIndex], true, mRule);
                            break;
                        }
                    }

                }
                matchesBatch.Clear();
            }
        }

        /// <summary>
        /// Row counterpart of CheckVerticalMatches. It covers every row up to the cached NumRows
        /// with no bottom-row cap, and writes Left/Right counts instead of Up/Down.
        /// </summary>
        protected void CheckHorizontalMatches()
        {
            DefaultTile prevTile = null;
            for (int rowIndex = 0; rowIndex < NumRows; rowIndex++)
            {

                listOfLists.Clear();
                prevTile = null;
                for (int colIndex = 0; colIndex < boardData.NumColumns; colIndex++)
                {
                    DefaultTile tile = boardData[rowIndex, colIndex].Tile;
                    if (tile == null)
                    {
                        if (matchesBatch.Count > 1)
                        {
                            List<DefaultTile> newList = new List<DefaultTile>(matchesBatch);
                            listOfLists.Add(newList);
                        }
                        matchesBatch.Clear();
                        continue;
                    }
                    CheckMatch2(tile, ref prevTile, false);
                }
                if (matchesBatch.Count > 1)
                {
                    listOfLists.Add(matchesBatch);
                }

                List<MatchRuleBase> rulesReversed = new List<MatchRuleBase>(rules);
                rulesReversed.Reverse();
                for (int elementIndex = 0; elementIndex < listOfLists.Count; elementIndex++)
                {
                    int i = rulesReversed.Count - 1;
                    MatchRuleBase mRule = null;
                    for (; i >= 0; i--)
                    {
                        mRule = rulesReversed[i];
                        List<DefaultTile> elementList = listOfLists[elementIndex];
                        if (mRule.RuleCompleted(ref elementList))
                        {
                            CollectNewFoundMatches(listOfLists[elementIndex], false, mRule);
                            break;
                        }
                    }

                }
                matchesBatch.Clear();
            }
        }

        /// <summary>
        /// Fills matchesBatch with the 2x2 block whose lower-index corner is this piece when all
        /// four cells hold matchable tiles of the piece's colour, and empties it otherwise. The
        /// piece's own tile is the first one added, since it matches itself. Example: four red
        /// matchable tiles leave four entries; one blue tile empties the batch.
        /// </summary>
        public void CheckForSquareMatches(Match3BoardPiece piece)
        {
            DefaultTile tileB;
            DefaultTile tile = piece.Tile;

            bool squareRuleNotMeet = false;
            if (tile == null)
            {
                matchesBatch.Clear();
                return;
            }
            // Colourless or unmatchable tiles cannot start a block.
            if (tile.TileColor == TilesColor.NONE || !tile.CanBeMatched)
            {
                matchesBatch.Clear();
                return;
            }

            // A piece in the last row or column cannot start a block. Nothing is added, so the
            // batch is cleared at the end.
            if (piece.BoardPosition.row + 1 < NumRows)
            {
                if (piece.BoardPosition.col + 1 < NumColumns)
                {
                    bool bPresent = false;
                    // bPresent carries an empty-cell hit out of the inner loop, so both loops
                    // stop.
                    for (int r = 0; r < 2; r++)
                    {
                        for (int c = 0; c < 2; c++)
                        {
                            if (piece.Board[piece.BoardPosition.row + r, piece.BoardPosition.col + c] == null ||
                                piece.Board[piece.BoardPosition.row + r, piece.BoardPosition.col + c].Tile == null)
                            {

                                bPresent = true;
                                squareRuleNotMeet = true;
                                break;
                            }
                            tileB = piece.Board[piece.BoardPosition.row + r, piece.BoardPosition.col + c].Tile;

                            if (tile.TileColor == tileB.TileColor && tileB.CanBeMatched)
                            {
                                matchesBatch.Add(tileB);
                            }
                            else
                            {
                                squareRuleNotMeet = true;
                            }
                        }
                        if (bPresent)
                        {
                            bPresent = false;
                            break;
                        }
                    }
                }
            }
            // Kept only when every cell matched and all four were added.
            if (!squareRuleNotMeet && matchesBatch.Count >= 4)
            {
                return;
            }
            matchesBatch.Clear();
        }

        /// <summary>
        /// Writes line counts from the list's order, then records a copy of the tiles in
        /// matchAdvancedData, so the caller may clear the list afterwards.
        /// </summary>
        protected void CollectNewFoundMatches(List<DefaultTile> newMatches, bool isVerticalPass, MatchRuleBase rule)
        {
            UpdateMatchCount(newMatches, isVerticalPass);
            MatchData mData = new MatchData();
            mData.rule = rule;
            mData.tiles = new List<DefaultTile>(newMatches);
            matchAdvancedData.Add(mData);
        }

        /// <summary>
        /// Sorts the list into grid order, then gives each square tile a count of at least 1 toward
        /// its two square neighbours, based on its position in the sorted list (0 top-left, 1
        /// top-right, 2 bottom-left, 3 bottom-right in
        /// Right/Down terms). Larger counts from line passes are kept. The target collection must
        /// not be null.
        /// </summary>
        protected void CollectQuadNewFoundMatches(List<DefaultTile> newMatches, MatchRuleBase rule, List<MatchData> matchesBatchCollection = null)
        {
            // Row-major order. Example: a block on rows 4–5 and columns 1–2 sorts to (4,1), (4,2),
            // (5,1), (5,2).
            newMatches.Sort((DefaultTile tileA, DefaultTile tileB) =>
            {
                int rowOrder = tileA.BoardPiece.BoardPosition.row.CompareTo(tileB.BoardPiece.BoardPosition.row);
                return rowOrder != 0 ? rowOrder : tileA.BoardPiece.BoardPosition.col.CompareTo(tileB.BoardPiece.BoardPosition.col);
            });
            // Only the first four positions receive counts; a longer list leaves the extra tiles
            // unchanged.
            for (int i = 0; i < newMatches.Count; i++)
            {
                if (i == 0)
                {
                    if (newMatches[i].matchCount[(int)MatchConnectType.Right] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Right] = 1;
                    }
                    if (newMatches[i].matchCount[(int)MatchConnectType.Down] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Down] = 1;
                    }
                }
                else if (i == 1)
                {
                    if (newMatches[i].matchCount[(int)MatchConnectType.Left] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Left] = 1;
                    }
                    if (newMatches[i].matchCount[(int)MatchConnectType.Down] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Down] = 1;
                    }
                }
                else if (i == 2)
                {
                    if (newMatches[i].matchCount[(int)MatchConnectType.Right] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Right] = 1;
                    }
                    if (newMatches[i].matchCount[(int)MatchConnectType.Up] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Up] = 1;
                    }
                }
                else if (i == 3)
                {
                    if (newMatches[i].matchCount[(int)MatchConnectType.Left] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Left] = 1;
                    }
                    if (newMatches[i].matchCount[(int)MatchConnectType.Up] < 1)
                    {
                        newMatches[i].matchCount[(int)MatchConnectType.Up] = 1;
                    }
                }
            }
            MatchData mData = new MatchData();
            mData.rule = rule;
            mData.tiles = new List<DefaultTile>(newMatches);

            matchesBatchCollection.Add(mData);
        }

        /// <summary>
        /// One step of a run-length scan. targetTile holds the tile that started the current run,
        /// and it changes only when a run starts or ends. Example: R R R G gives a batch of [R0] at
        /// R0, then [R0,R1] and [R0,R1,R2] as the matches grow. At G no rule accepts, so the run is
        /// offered to the rules and collected, and the batch restarts as [G].
        /// </summary>
        protected void CheckMatch2(DefaultTile currentTile, ref DefaultTile targetTile, bool isVerticalPass)
        {
            List<MatchRuleBase> rulesReversed = null;
            bool foundMatch = false;
            if (targetTile == null || !targetTile.CanBeMatched)
            {
                // With no usable run start, a matchable current tile becomes the start of a new
                // run of length one; an unmatchable one leaves the state unchanged.
                if (currentTile != null)
                {
                    if (currentTile.CanBeMatched)
                    {
                        targetTile = currentTile;
                        if (matchesBatch.Count > 0)
                        {
                            matchesBatch.Clear();
                        }
                        matchesBatch.Add(targetTile);
                    }
                }
            }
            else if (currentTile != null)
            {
                // foundMatch is set true before the rule loop and reset when a rule accepts the
                // pair, so afterwards it means that the run ended at this tile.
                rulesReversed = new List<MatchRuleBase>(rules);
                rulesReversed.Reverse();
                int i = rulesReversed.Count - 1;
                MatchRuleBase mRule = null;
                foundMatch = true;
                for (; i >= 0; i--)
                {
                    mRule = rulesReversed[i];
                    bool isMatch = mRule.IsMatchWith(currentTile, targetTile);
                    if (isMatch)
                    {
                        foundMatch = false;
                        matchesBatch.Add(currentTile);
                        // Counts are rewritten for the whole run each time it grows, so every
                        // tile's before/after numbers match the current length.
                        UpdateMatchCount(matchesBatch, isVerticalPass);
                        break;
                    }
                }
            }

            if (foundMatch)
            {
                // The current tile becomes the next run start even if it is unmatchable; in that
                // case the next step takes the no-start branch above.
                targetTile = currentTile;
                rulesReversed = new List<MatchRuleBase>(rules);
                rulesReversed.Reverse();
                int i = rulesReversed.Count - 1;
                MatchRuleBase mRule = null;
                for (; i >= 0; i--)
                {
                    mRule = rulesReversed[i];
                    if (mRule.RuleCompleted(ref matchesBatch))
                    {
                        CollectNewFoundMatches(matchesBatch, isVerticalPass, mRule);
                        break;
                    }
                }
                // The finished run has already been copied by CollectNewFoundMatches, so clearing
                // the batch here is safe before the current tile opens the next run.
                matchesBatch.Clear();
                if (targetTile != null && targetTile.CanBeMatched)
                {
                    matchesBatch.Add(currentTile);
                }

            }
        }
        #endregion

        #region  Tests
        /// <summary>
        /// Rebuilds every tile's list of possible moves on the current board. A tile's old entries
        /// are cleared just before its own search, so tiles not reached keep what they had.
        /// </summary>
        public void FindPossibleMatches()
        {

            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll((Match3BoardPiece piece) =>
            {
                if (piece != null && piece.Tile != null)
                {
                    piece.Tile.matchesFromTile.Clear();
                    FindPossiblesMatchesFromTile(piece.Tile);
                }
            }, true);
        }

        /// <summary>
        /// Tries swapping the tile with each of its four neighbours and records the moves that
        /// would produce a match. Combo tiles are searched in place instead, and the move direction
        /// is worked out from the match found.
        /// </summary>
        public void FindPossiblesMatchesFromTile(DefaultTile tile)
        {
            Match3BoardPiece bp = tile.BoardPiece;
            Match3BoardPiece candidateTile = null;
            Match3BoardPiece previousCandidate = null;

            if (tile is ComboTileBase)
            {
                FindMatchesIfMove(tile, TileMoveDirection.Count);
            }
            else
            {
                candidateTile = bp.Top;
                previousCandidate = candidateTile;
                // A swap is tried only when the neighbour exists, the tile can move there, and the
                // neighbour's tile, if any, is user-moveable.
                if (candidateTile != null && tile.CanMoveAt(candidateTile) &&
                    CanMoveCandidate(candidateTile))
                {
                    // The swap is undone right after the search, so the board ends up as it was.
                    // Skipping the second call would leave the two tiles exchanged.
                    SimulateSwitchTiles(bp, candidateTile);
                    FindMatchesIfMove(tile, TileMoveDirection.Top);
                    SimulateSwitchTiles(candidateTile, bp);
                }

                candidateTile = bp.Bottom;
                previousCandidate = candidateTile;

                if (candidateTile != null && tile.CanMoveAt(candidateTile) &&
                    CanMoveCandidate(candidateTile))
                {
                    SimulateSwitchTiles(bp, candidateTile);
                    FindMatchesIfMove(tile, TileMoveDirection.Bottom);
                    SimulateSwitchTiles(candidateTile, bp);
                }

                candidateTile = bp.Left;
                previousCandidate = candidateTile;

                if (candidateTile != null && tile.CanMoveAt(candidateTile) &&
                    CanMoveCandidate(candidateTile))
                {
                    SimulateSwitchTiles(bp, candidateTile);
                    FindMatchesIfMove(tile, TileMoveDirection.Left);
                    SimulateSwitchTiles(candidateTile, bp);
                }

                candidateTile = bp.Right;
                previousCandidate = candidateTile;

                if (candidateTile != null && tile.CanMoveAt(candidateTile) &&
                    CanMoveCandidate(candidateTile))
                {
                    SimulateSwitchTiles(bp, candidateTile);
                    FindMatchesIfMove(tile, TileMoveDirection.Right);
                    SimulateSwitchTiles(candidateTile, bp);
                }
            }
        }
        /// <summary>
        /// Exchanges the tiles of two board pieces through SetTile; calling it again with the
        /// pieces reversed restores the original layout.
        /// </summary>
        private void SimulateSwitchTiles(Match3BoardPiece srcBP, Match3BoardPiece dstBP)
        {
            DefaultTile srcTile = srcBP.Tile;
            DefaultTile dstTile = dstBP.Tile;
            srcBP.SetTile(dstTile);
            dstBP.SetTile(srcTile);
        }

        /// <summary>
        /// False for a missing candidate or one with an owner; otherwise the answer depends on the
        /// tile being active for matching and user-moveable.
        /// </summary>
        protected bool CanMoveTileAt(DefaultTile tile, Match3BoardPiece candidate)
        {
            if (candidate == null || candidate.owner != null)
            {
                return false;
            }

            return tile.activeForMatch && tile.IsUserMoveable;
        }

        private bool CanMoveCandidate(Match3BoardPiece piece)
        {
            bool isMoveable = true;
            // An empty piece counts as moveable; only a tile that is not user-moveable blocks the
            // swap.
            if (piece.Tile != null && !piece.Tile.IsUserMoveable)
                isMoveable = false;

            return isMoveable;
        }

        /// <summary>
        /// Runs the single-tile search and, when it finds anything, appends a possible-move record
        /// to the tile. A tile may therefore gain up to four records, one per successful swap
        /// direction.
        /// </summary>
        private void FindMatchesIfMove(DefaultTile tile, TileMoveDirection direction)
        {
            if (tile != null)
            {
                listOfMatchesBatch = new List<MatchData>();
                List<MatchData> uniqueBatch = new List<MatchData>();

                // The search returns the shared result list, which the next search clears, so its
                // distinct entries are copied into uniqueBatch before being stored.
                listOfMatchesBatch = FindMatchesFromTile(tile);

                if (listOfMatchesBatch != null)
                {
                    foreach (MatchData matchData in listOfMatchesBatch)
                    {
                        if (!uniqueBatch.Contains(matchData))
                        {
                            uniqueBatch.Add(matchData);
                        }
                    }
                }
                if (uniqueBatch.Count > 0)
                {
                    PossibleMatchData possibleMatch = new PossibleMatchData();
                    possibleMatch.matchesData = uniqueBatch;
                    // Count marks an in-place search, and in that case the direction is derived
                    // from where the partner tile sits.
                    possibleMatch.tileMovement = direction != TileMoveDirection.Count ? direction : CalculateDirection(tile, uniqueBatch);
                    possibleMatch.tile = tile;
                    tile.matchesFromTile.Add(possibleMatch);
                }
            }
        }

        /// <summary>
        /// Looks only at two-tile matches that include the current tile and reports which neighbour
        /// cell holds the other tile. Top is checked first, then Right, Left and Bottom. It returns
        /// Count when no such pair is found.
        /// </summary>
        private TileMoveDirection CalculateDirection(DefaultTile currentTile, List<MatchData> listOfMatches)
        {
            foreach (MatchData mData in listOfMatches)
            {
                if (mData.tiles.Count != 2)
                {
                    continue;
                }
                DefaultTile tileA = mData.tiles[0];
                DefaultTile tileB = mData.tiles[1];
                DefaultTile mainTile = null;
                DefaultTile auxTile = null;
                if (tileA == currentTile)
                {
                    mainTile = tileA;
                    auxTile = tileB;
                }
                else if (tileB == currentTile)
                {
                    mainTile = tileB;
                    auxTile = tileA;
                }

                if (mainTile != null && mainTile.BoardPiece != null
                    && mainTile.BoardPiece.Top != null && mainTile.BoardPiece.Top.Tile != null
                    && mainTile.BoardPiece.Top.Tile == auxTile)
                {
                    return TileMoveDirection.Top;
                }
                if (mainTile != null && mainTile.BoardPiece != null
                    && mainTile.BoardPiece.Right != null && mainTile.BoardPiece.Right.Tile != null
                    && mainTile.BoardPiece.Right.Tile == auxTile)
                {
                    return TileMoveDirection.Right;
                }
                if (mainTile != null && mainTile.BoardPiece != null
                    && mainTile.BoardPiece.Left != null && mainTile.BoardPiece.Left.Tile != null
                    && mainTile.BoardPiece.Left.Tile == auxTile)
                {
                    return TileMoveDirection.Left;
                }
                if (mainTile != null && mainTile.BoardPiece != null
                    && mainTile.BoardPiece.Bottom != null && mainTile.BoardPiece.Bottom.Tile != null
                    && mainTile.BoardPiece.Bottom.Tile == auxTile)
                {
                    return TileMoveDirection.Bottom;
                }

            }
            return TileMoveDirection.Count;
        }
        #endregion
    }
}
