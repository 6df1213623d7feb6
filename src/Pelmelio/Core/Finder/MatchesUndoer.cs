/*
 * Breaks up matches that already sit on the board by giving some of their tiles a new color, then
 * reshuffles when no move is left. UndoMatches runs up to maxIterations passes, and each pass asks
 * the shared MatchesFinder on the Match3BoardGameLogic singleton for its current matches. For each
 * match, the pass keeps the tiles that may be recolored, picks a few of them greedily (most
 * connected, then fewest allowed colors, then most centered) and replaces each one with a freshly
 * spawned tile of a new color. GetPossibleColorsForChanging drives every choice: it allows only
 * colors that have a spawn probability and that would not complete a same-colored pair or a 2x2
 * block around the tile.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class MatchesUndoer : MonoBehaviour
    {
        /// <summary>
        /// Awake always sets this to false, so a value set in the inspector is lost; only code that
        /// runs after Awake can turn logging on.
        /// </summary>
        public bool activateLogging;

        /// <summary>
        /// When false, UndoMatches returns at once and the board is left untouched.
        /// </summary>
        public bool active = true;

        /// <summary>
        /// Recoloring can create new matches, so later passes pick those up; with a value of 2
        /// there are at most two passes, and zero or a negative value means no pass runs.
        /// </summary>
        public int maxIterations = 2;
        /// <summary>
        /// When true, only tiles whose spawn rule leaves their color to chance may be recolored
        /// (see IsCandidateTileToUndoMatch).
        /// </summary>
        public bool respectLevelDesignConfig = true;

        /// <summary>
        /// Gates the reshuffle in CheckPossibleMatch, which runs after every pass that found
        /// matches.
        /// </summary>
        public bool checkPossibleMatches = true;

        void Awake()
        {
            activateLogging = false;
        }

        public void UndoMatches()
        {
            if (!active)
            {
                return;
            }

            bool anyUndo = false;
            // The loop stops early once a pass finds no match. A true result only means matches
            // were found, not that all of them were removed.
            for(int i = 0; i < maxIterations; i++)
            {
                anyUndo = UndoMatchesPass();

                if (!anyUndo)
                {
                    break;
                }
            }

            // Extra check after the passes: when logging is on, any match still on the board is
            // reported as an error.
            if (activateLogging)
            {
                if (Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.FindMatches())
                {
                    Debug.LogError("MATCHES FOUND!!");
                    LogMatchesFinder();
                }
            }
        }

        /// <summary>
        /// A tile qualifies when it exists, has a color, can be matched and, if
        /// respectLevelDesignConfig is set, has a level-design rule that leaves its color open. The
        /// reshuffle in CheckPossibleMatch uses the same test.
        /// </summary>
        protected virtual bool IsCandidateTileToUndoMatch(DefaultTile tile)
        {
            if(tile == null)
            {
                return false;
            }

            if(tile.TileColor == TileColorType.None)
            {
                return false;
            }

            if(!tile.CanBeMatched)
            {
                return false;
            }

            if(respectLevelDesignConfig)
            {
                bool isConfigured = false;

                List<RuleEntry> ruleEntries = tile.BoardPiece.initialTileSpawnRule.ruleEntries;
                if(ruleEntries != null && ruleEntries.Count > 0)
                {
                    for(int i = 0; i < ruleEntries.Count; i++)
                    {
                        // An entry counts when it asks for a random color or names no color, and
                        // has initialGroup -1. A fixed color, or any group other than -1, keeps
                        // the tile as designed.
                        if ((ruleEntries[i].randomColor || ruleEntries[i].RuleTileColor == TileColorType.None) && ruleEntries[i].initialGroup == -1)
                        {
                            isConfigured = true;
                            break;
                        }
                    }
                }

                if (!isConfigured)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks tiles one at a time from the match until what remains is no longer connected. The
        /// chosen tiles are returned in the order they were picked, with no duplicates.
        /// </summary>
        protected virtual List<DefaultTile> SelectTilesToUndoMatch(List<DefaultTile> matchTiles)
        {
            List<DefaultTile> res = new List<DefaultTile>();

            List<DefaultTile> tilesToUseForUndoMatch = new List<DefaultTile>();
            tilesToUseForUndoMatch.AddRange(matchTiles);

            // Tiles that have no alternative color are dropped before selection, so recoloring
            // them is never attempted.
            for (int i = 0; i < matchTiles.Count; i++)
            {
                List<TileColorType> possibleColors = GetPossibleColorsForChanging(matchTiles[i]);
                if (possibleColors == null || possibleColors.Count == 0)
                {
                    tilesToUseForUndoMatch.Remove(matchTiles[i]);
                }
            }

            if(tilesToUseForUndoMatch.Count == 0)
            {
                return res;
            }

            List<DefaultTile> moreConnectedTilesInMatch;
            int maxConnectionCount = int.MaxValue;

            bool searchMore = true;
            bool canStop = false;

            int c = 0;
            // The bound allows one more round than there are usable tiles. Rounds that select
            // nothing still count toward it, so the loop always ends.
            int limitC = tilesToUseForUndoMatch.Count;
            while (searchMore && c <= limitC)
            {
                c += 1;
                moreConnectedTilesInMatch = SelectMoreConnectedTilesInMatch(tilesToUseForUndoMatch, out maxConnectionCount);

                if (activateLogging)
                {
                    GM3Utils.LogTiles("More Connected Tiles: ", moreConnectedTilesInMatch);
                    Debug.Log("maxConnectionCount = " + maxConnectionCount);
                }

                // The first pick always happens. After that, selection stops once no remaining
                // tile touches another remaining one. Example, if directional neighbors are the
                // adjacent tiles of a line A B C D E: B, C and D have 2 connections and C is
                // chosen as the most centered; then A, B, D and E all have 1 and B wins the
                // centering tie; then D; A and E alone have 0, so the result is C, B, D.
                if (canStop && maxConnectionCount < 1)
                {
                    searchMore = false;
                    break;
                }

                DefaultTile selectedTile = SelectTileForUndo(moreConnectedTilesInMatch);
                
                if(selectedTile == null)
                {
                    continue;
                }

                if(!res.Contains(selectedTile))
                {
                    res.Add(selectedTile);
                }

                // Removing the chosen tile lowers its neighbors' connection counts in the next
                // round.
                if(tilesToUseForUndoMatch.Contains(selectedTile))
                {
                    tilesToUseForUndoMatch.Remove(selectedTile);
                }

                if(!canStop)
                {
                    canStop = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns None when the tile has no allowed color. With one allowed color, that color is
        /// used. With several, the code first prefers colors absent from the surrounding 3x3
        /// square, then colors absent from the cross neighbors, and finally any allowed color.
        /// </summary>
        protected virtual TileColorType SelectColorToUndoMatch(DefaultTile tileInMatch)
        {
            List<TileColorType> possibleColors = GetPossibleColorsForChanging(tileInMatch);

            if (possibleColors == null || possibleColors.Count == 0)
            {
                return TileColorType.None;
            }

            if (possibleColors.Count == 1)
            {
                return possibleColors[0];
            }

            if (possibleColors.Count > 1)
            {
                // Not the same colors in the 3x3 square
                List<TileColorType> finalPossibleColors = new List<TileColorType>();
                List<TileColorType> square3x3Colors = GM3Utils.Get3x3SquareNeighborsColors(tileInMatch);
                finalPossibleColors = possibleColors.Except(square3x3Colors).ToList();

                if(finalPossibleColors.Count == 0)
                {
                    // Not the same colors in the 3x3 cross
                    List<TileColorType> crossNeighbors = GM3Utils.Get3x3DirectionalNeighborsColors(tileInMatch);
                    finalPossibleColors = possibleColors.Except(crossNeighbors).ToList();

                    if (finalPossibleColors.Count == 0)
                    {
                        // If every allowed color already appears around the tile, the full allowed
                        // list is used rather than giving up.
                        finalPossibleColors = possibleColors;
                    }
                }

                if (finalPossibleColors.Count == 0)
                {
                    return TileColorType.None;
                }

                if (finalPossibleColors.Count == 1)
                {
                    return finalPossibleColors[0];
                }

                if (finalPossibleColors.Count > 1)
                {
                    // Unity's integer Random.Range excludes its upper bound, so every index in the
                    // list can be drawn.
                    return finalPossibleColors[ UnityEngine.Random.Range(0, finalPossibleColors.Count)];
                }
            }

            return TileColorType.None;
        }

        /// <summary>
        /// Returns true whenever matches were found, even if none could be recolored, which lets
        /// UndoMatches try again.
        /// </summary>
        bool UndoMatchesPass()
        {
            LogMatchesFinder();

            if (!Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.FindMatches())
            {
                return false;
            }

            List<MatchData> matchAdvancedDataList = Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.matchAdvancedData;
            if (matchAdvancedDataList == null || matchAdvancedDataList.Count == 0)
            {
                return false;
            }

            // Matches are stored as board pieces rather than tiles, because ChangeTile puts a new
            // tile on the piece. Each later match then reads piece.Tile when it is handled and
            // sees the replacement tile.
            List<List<Match3BoardPiece>> allBoardPieces = new List<List<Match3BoardPiece>>();
            for( int matchIndex = 0; matchIndex < matchAdvancedDataList.Count; matchIndex++)
            {
                MatchData matchData = matchAdvancedDataList[matchIndex];
                List<Match3BoardPiece> boardPieces = GM3Utils.GetBoardPiecesFromTiles(matchData.tiles);

                if (boardPieces != null)
                {
                    allBoardPieces.Add(boardPieces);
                }
            }

            for(int matchIndex = 0; matchIndex < allBoardPieces.Count; matchIndex++)
            {
                UndoMatch(allBoardPieces[matchIndex]);
            }

            // Runs once per pass, after every match of the pass has been handled.
            CheckPossibleMatch();

            return true;
        }

        /// <summary>
        /// Works on a single match. Each step returns early when nothing is left, so a match with
        /// no usable tiles stays on the board for the next pass or the final check.
        /// </summary>
        void UndoMatch(List<Match3BoardPiece> boardPieces)
        {
            // 1. Filter tiles --> We don't can change this tiles:
            // - Tiles where tile is locked
            // - Tiles where tile can't be undone
            // etc..
            List<Match3BoardPiece> boardPiecesFiltered = FilterTilesToUndo(boardPieces);
            if (boardPiecesFiltered == null || boardPiecesFiltered.Count == 0)
            {
                return;
            }

            // 2. Select only the tiles to undo match
            List<Match3BoardPiece> boardPiecesToUndo = SelectBoardPiecesToUndo(boardPiecesFiltered);
            if (boardPiecesToUndo == null || boardPiecesToUndo.Count == 0)
            {
                return;
            }

            // 3. Change the tile color of the Board tiles
            for (int i = 0; i < boardPiecesToUndo.Count; i++)
            {
                ChangeTile(boardPiecesToUndo[i].Tile);
            }
        }

        /// <summary>
        /// Drops duplicate pieces and tiles that fail IsCandidateTileToUndoMatch, and keeps the
        /// order of first appearance.
        /// </summary>
        private List<Match3BoardPiece> FilterTilesToUndo(List<Match3BoardPiece> boardPieces)
        {
            List<Match3BoardPiece> boardsPiecesFiltered = new List<Match3BoardPiece>();

            for (int i = 0; i < boardPieces.Count; i++)
            {
                Match3BoardPiece boardPiece = boardPieces[i];

                DefaultTile tile = boardPiece.Tile;

                if (boardsPiecesFiltered.Contains(boardPiece))
                {
                    continue;
                }

                if (!IsCandidateTileToUndoMatch(tile))
                {
                    continue;
                }

                boardsPiecesFiltered.Add(boardPiece);
            }

            if (activateLogging)
            {
                GM3Utils.LogBoardPieces("Board pieces after filtering:", boardsPiecesFiltered);
            }

            return boardsPiecesFiltered;
        }

        private List<Match3BoardPiece> SelectBoardPiecesToUndo(List<Match3BoardPiece> boardPieces)
        {
            // Selection works on tiles, and the result is turned back into board pieces so that
            // UndoMatch reads the current tile of each piece.
            List<DefaultTile> tiles = GM3Utils.GetTilesFromBoardPieces(boardPieces);
            List<DefaultTile> selectedTiles = SelectTilesToUndoMatch(tiles);
            List<Match3BoardPiece> pieces = GM3Utils.GetBoardPiecesFromTiles(selectedTiles);

            if (activateLogging)
            {
                GM3Utils.LogTiles("Selected tiles to undo: ", selectedTiles);
            }

            return pieces;
        }

        /// <summary>
        /// Recolors by spawning a new tile of the same type at the same board coordinate and
        /// copying over its health. The old tile is never edited in place.
        /// </summary>
        private void ChangeTile(DefaultTile tile)
        {
            TileColorType oldTileColor = tile.TileColor;
            TileColorType newTileColor = SelectColorToUndoMatch(tile);

            // When no color is found the tile is left unchanged, so its match may remain until a
            // later pass or the final check.
            if (newTileColor == TileColorType.None)
            {
                Debug.LogError("Change of color not found. Match not undoed for tile in board piece " + tile.BoardPiece.name);
                return;
            }

            if (activateLogging)
            {
                Debug.Log("CHANGE TILE COLOR: tile = " + tile.BoardPiece.name + ". oldColor =" + oldTileColor + ". newColor = " + newTileColor);
            }

            DefaultTile newTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer.SpawnSpecificTileAt(tile.BoardPiece.BoardCoord, tile.TileType, newTileColor, null, false);
            
            // If spawning with the chosen color returns null, the tile is spawned colorless and
            // then given its color directly.
            if(newTile == null)
            {
                newTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer.SpawnSpecificTileAt(tile.BoardPiece.BoardCoord, tile.TileType, TileColorType.None, null, false); 
                newTile.TileColor = newTileColor;
            }

            newTile.Health = tile.Health;

            // Initializes the new tile after its color and health are set, so it starts out with
            // those values.
            newTile.InitComponent(true);
        }

        /// <summary>
        /// For each tile, counts how many of its directional neighbors are also in the list, and
        /// returns every tile that ties for the highest count. maxConnectionCount is -1 when the
        /// list is empty or no tile has neighbors.
        /// </summary>
        private List<DefaultTile> SelectMoreConnectedTilesInMatch(List<DefaultTile> tiles, out int maxConnectionCount)
        {
            List<DefaultTile> selectedTiles = new List<DefaultTile>();

            DefaultTile tili;
            List<DefaultTile> neighbors;
            int connectionCount = 0;
            int maxConnectionCountRes = -1;
            for (int i = 0; i < tiles.Count; i++)
            {
                tili = tiles[i];
                neighbors = GM3Utils.Get3x3DirectionalNeighborsTiles(tili);

                if(neighbors == null)
                {
                    continue;
                }

                connectionCount = 0;

                for(int j = 0; j < neighbors.Count; j++)
                {
                    if (tiles.Contains(neighbors[j]))
                    {
                        connectionCount += 1;
                    }
                }

                // Because the running maximum starts at -1, the first tile with neighbors always
                // starts the list, even with 0 connections.
                if(connectionCount > maxConnectionCountRes)
                {
                    maxConnectionCountRes = connectionCount;
                    
                    selectedTiles.Clear();
                    selectedTiles.Add(tili);
                }
                else if(connectionCount == maxConnectionCountRes)
                {
                    selectedTiles.Add(tili);
                }
            }

            maxConnectionCount = maxConnectionCountRes;

            return selectedTiles;
        }

        /// <summary>
        /// Narrows the list to the tiles with the fewest allowed colors and breaks any tie by
        /// centering. If no tile has an allowed color, it falls back to centering over the whole
        /// list.
        /// </summary>
        private DefaultTile SelectTileForUndo(List<DefaultTile> tiles)
        {
            DefaultTile selectedTile;

            List<DefaultTile> tilesWithLessPossibleColors = SelectTilesWithLessPossibleColors(tiles);

            if (activateLogging)
            {
                GM3Utils.LogTiles("Less possible colors tiles: ", tilesWithLessPossibleColors);
            }

            if (tilesWithLessPossibleColors.Count == 0)
            {
                selectedTile = SelectMoreCenteredTile(tiles);
            }
            else if (tilesWithLessPossibleColors.Count == 1)
            {
                selectedTile = tilesWithLessPossibleColors[0];
            }
            else
            {
                selectedTile = SelectMoreCenteredTile(tilesWithLessPossibleColors);
            }

            return selectedTile;
        }

        /// <summary>
        /// Returns the tiles that tie for the smallest non-zero number of allowed colors. Tiles
        /// with null or empty color lists are skipped, so the result can be empty.
        /// </summary>
        private List<DefaultTile> SelectTilesWithLessPossibleColors(List<DefaultTile> tiles)
        {
            List<DefaultTile> selectedTiles = new List<DefaultTile>();

            DefaultTile tili;
            int tiliPossibleColors;
            List<TileColorType> possibleColors;
            int minPossibleColors = int.MaxValue;

            for (int i = 0; i < tiles.Count; i++)
            {
                tili = tiles[i];
                possibleColors = GetPossibleColorsForChanging(tili);

                if(possibleColors == null)
                {
                    continue;
                }

                tiliPossibleColors = possibleColors.Count;

                if (tiliPossibleColors == 0)
                {
                    continue;
                }

                if (tiliPossibleColors < minPossibleColors)
                {
                    minPossibleColors = tiliPossibleColors;

                    selectedTiles.Clear();
                    selectedTiles.Add(tili);
                }
                else if (tiliPossibleColors == minPossibleColors)
                {
                    selectedTiles.Add(tili);
                }
            }

            return selectedTiles;
        }

        /// <summary>
        /// Minimax choice in world space: for each tile the distance to its farthest partner is
        /// found, and the tile with the smallest such distance wins. Ties keep the earliest tile.
        /// Example with tiles at x = 0, 1, 2: the farthest distances are 2, 1 and 2, so the middle
        /// tile is chosen.
        /// </summary>
        private DefaultTile SelectMoreCenteredTile(List<DefaultTile> tiles)
        {
            if (tiles.Count == 1)
            {
                return tiles[0];
            }

            DefaultTile selectedTile = tiles[0];

            float mintili;
            DefaultTile tili;
            DefaultTile tilj;
            float distance;
            float mintiliOverall = float.MaxValue;

            for (int i = 0; i < tiles.Count; i++)
            {
                tili = tiles[i];
                // Starting at -1 means the first real distance always replaces it, so mintili ends
                // as the largest distance.
                mintili = -1;

                for (int j = 0; j < tiles.Count; j++)
                {
                    tilj = tiles[j];

                    if (tili == tilj)
                    {
                        continue;
                    }

                    distance = Vector3.Distance(tili.transform.position, tilj.transform.position);

                    if (distance > mintili)
                    {
                        mintili = distance;
                    }
                }

                if (mintili < mintiliOverall)
                {
                    mintiliOverall = mintili;
                    selectedTile = tili;
                }
            }

            return selectedTile;
        }

        /// <summary>
        /// Starts from every color and removes colors step by step. The result can be empty, which
        /// callers treat as "cannot recolor".
        /// </summary>
        private List<TileColorType> GetPossibleColorsForChanging(DefaultTile tile)
        {
            // 1. All available Colors
            List<TileColorType> allColors = GM3Utils.GetAllColors();

            // 2. Remove actual color tile
            allColors.Remove(tile.TileColor);

            // 3. Remove Colors Not Probabilistic
            allColors = allColors.Except(allColors.Where(c => Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController.GetTileProbability(tile.TileType, c) == 0f)).ToList();

            // 4. Match-2 Rows
            List<TileMoveDirection> moveDirections = Enum.GetValues(typeof(TileMoveDirection)).Cast<TileMoveDirection>().ToList();
            // Count marks the end of the enum and is not a direction, so it is removed before the
            // loop.
            moveDirections.Remove(TileMoveDirection.Count);
            List<TileColorType> neighborsColorRepeated;
            for (int i = 0; i < moveDirections.Count; i++)
            {
                neighborsColorRepeated = GM3Utils.GetNextColorsInDirection(tile, moveDirections[i], 2);

                if (neighborsColorRepeated.Count != 2)
                {
                    continue;
                }

                // Two colors with fewer distinct values means both neighbors share one color.
                // Taking that color would make three in a row, so it is removed.
                if (neighborsColorRepeated.Count != neighborsColorRepeated.Distinct().Count())
                {
                    allColors = allColors.Except(neighborsColorRepeated).ToList();
                }
            }

            // 5. Vertical or Horizontal neighbors the same color
            neighborsColorRepeated = GM3Utils.Get3x3DirectionalNeighborsColors(tile, DirectionalDiection.Horizontal, true);
            // Same test for the two neighbors on opposite sides of the tile: if left and right (or
            // up and down) match, the tile would join them into a line of three.
            if (neighborsColorRepeated.Count == 2 && neighborsColorRepeated.Count != neighborsColorRepeated.Distinct().Count())
            {
                allColors = allColors.Except(neighborsColorRepeated).ToList();
            }

            neighborsColorRepeated = GM3Utils.Get3x3DirectionalNeighborsColors(tile, DirectionalDiection.Vertical, true);
            if (neighborsColorRepeated.Count == 2 && neighborsColorRepeated.Count != neighborsColorRepeated.Distinct().Count())
            {
                allColors = allColors.Except(neighborsColorRepeated).ToList();
            }

            // 6. Rectangle 2x2 the same Color 
            List<TileCornerDirection> validDirections = Enum.GetValues(typeof(TileCornerDirection)).Cast<TileCornerDirection>().ToList();
            // None is not a corner, so it is removed. Each remaining corner direction gives the
            // other three cells of a 2x2 block.
            validDirections.Remove(TileCornerDirection.None);
            List<TileColorType> rectangleColors;
            for (int i = 0; i < validDirections.Count; i++)
            {
                rectangleColors = GM3Utils.GetTilesColorsFromTiles(GM3Utils.Get2x2SquareNeighborsTiles(tile, validDirections[i]), true);
                if (rectangleColors.Count != 3)
                {
                    continue;
                }

                // If all three cells share one color, that color would complete a 2x2 block, so it
                // is removed.
                if (rectangleColors.Distinct().Count() == 1)
                {
                    allColors = allColors.Except(rectangleColors).ToList();
                }
            }

            return allColors;
        }

        /// <summary>
        /// When the option is enabled and the controller reports no possible move, every candidate
        /// tile on the board is collected and only those pieces are reshuffled. Pieces that fail
        /// IsCandidateTileToUndoMatch are not passed to the reshuffle.
        /// </summary>
        void CheckPossibleMatch()
        {
            if (!checkPossibleMatches)
            {
                return;
            }

            if (Singleton<ControllerManager>.Instance.GetController<PossibleMatchesController>().HasPossibleMatches())
            {
                return;
            }

            Debug.LogError("[MatchesUndoer] THERE ISN'T POSSIBLE MATCH. RESHUFFLING!!");

            List<Match3BoardPiece> pieces = new List<Match3BoardPiece>();

            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll
                ((piece) => 
                { 
                    if(IsCandidateTileToUndoMatch(piece.Tile))
                    {
                        pieces.Add(piece);
                    } 
                }, 
                true);

            Singleton<ControllerManager>.Instance.GetController<BoardShuffleController>().ReshuffleBoard(
                pieces,
                true, 
                false
                );
        }

        /// <summary>
        /// Does nothing unless logging is on. It calls FindMatches itself, which is why
        /// UndoMatchesPass calls it before its own FindMatches and then reads the match data from
        /// that second call.
        /// </summary>
        private void LogMatchesFinder()
        {
            if (!activateLogging)
            {
                return;
            }

            if (Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.FindMatches())
            {
                Debug.Log("MATCHES = " + Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.matchAdvancedData.Count);

                for (int i = 0; i < Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.matchAdvancedData.Count; i++)
                {
                    Debug.Log("----------- Match " + i);
                    MatchData matchData = Singleton<Match3BoardGameLogic>.Instance.MatchesFinder.matchAdvancedData[i];

                    Debug.Log("Rule = " + matchData.rule.name);
                    for (int j = 0; j < matchData.tiles.Count; j++)
                    {
                        DefaultTile tile = matchData.tiles[j];

                        Debug.Log("tile board piece = " + tile.BoardPiece.name);

                        int totalMatchCount = 0;
                        // Prints each entry of the tile's matchCount array and then their sum.
                        for (int k = 0; k < tile.matchCount.Length; k++)
                        {
                            Debug.Log("matchCount " + k + " = " + tile.matchCount[k]);
                            totalMatchCount += tile.matchCount[k];
                        }

                        Debug.Log("TOTAL matchCount = " + totalMatchCount);
                    }
                }
            }
        }
    }
}
