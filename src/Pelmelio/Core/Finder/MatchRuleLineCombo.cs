/*
 * Recognises a straight line of at least MinTiles normal tiles, in one row or one column, inside a
 * matched group, and turns it into a row or column special tile. RuleCompleted and GetTileForCombo
 * both call GetHorizontalAndVerticalTiles, which buckets the group by row and by column in two
 * shared dictionaries and returns the fullest bucket of each kind. A row line takes precedence
 * over a column line in both methods, so the chosen special matches the line that completed the
 * rule. GetBoardPieceDefaultForAction then picks the piece where the special spawns, searching
 * outward from the middle of the group.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils.Extensions;
using Pelmelio.Core.Types;

namespace Pelmelio.Core.Finder
{
    public class MatchRuleLineCombo : MatchRuleComboBase
    {
        [SerializeField]
        public TileType specialTileForRow;
        [SerializeField]
        public TileType specialTileForColumn;

        private Pool<List<DefaultTile>> listPool;

        // Diccional para obtener la lista de tiles en una fila específica
        private Dictionary<int, List<DefaultTile>> horizontalTileDict = new Dictionary<int, List<DefaultTile>>();
        // Diccional para obtener la lista de tiles en una columna específica
        private Dictionary<int, List<DefaultTile>> verticalTileDict = new Dictionary<int, List<DefaultTile>>();

        public override void Init(bool forceInit = false)
        {
            base.Init(forceInit);
        }

        protected void CreatePool()
        {
            listPool = new Pool<List<DefaultTile>>(() =>
            {
                return new List<DefaultTile>();
            }, 10);
        }

        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            // Any group that is disabled, too small or holds a non-normal tile is rejected before
            // any grouping work.
            bool ruleEnabled = CheckRuleEnabled() && tilesList.Count >= MinTiles && AreNormalTiles(tilesList);

            if (!ruleEnabled)
            {
                return false;
            }

            List<DefaultTile> horizontalTileList;
            List<DefaultTile> verticalTileList;

            GetHorizontalAndVerticalTiles(tilesList, out horizontalTileList, out verticalTileList);

            bool isComboValid = false;

            // A row is tested before a column, so an L shape with three in a row and three in a
            // column completes as a row line.
            if (horizontalTileList.Count >= MinTiles)
            {
                isComboValid = true;
                // The ref list may be replaced here, so the caller continues with either the whole
                // group or just the line.
                tilesList = GetTilesForRule(tilesList, horizontalTileList);
            }
            else if (verticalTileList.Count >= MinTiles)
            {
                isComboValid = true;
                tilesList = GetTilesForRule(tilesList, verticalTileList);
            }

            // ruleEnabled is already true at this point, so the result rests on a line being found
            // and the kept list still holding MinTiles tiles.
            return ruleEnabled && tilesList.Count >= MinTiles && isComboValid;
        }

        protected override DefaultTile GetTileForCombo(List<DefaultTile> tileList)
        {
            DefaultTile tileToBuild = null;

            List<DefaultTile> horizontalTileList;
            List<DefaultTile> verticalTileList;

            GetHorizontalAndVerticalTiles(tileList, out horizontalTileList, out verticalTileList);

            // Returns null when neither line reaches MinTiles.
            if (horizontalTileList.Count >= MinTiles)
            {
                tileToBuild = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialTileForRow, TileColorType.None);
            }
            else if (verticalTileList.Count >= MinTiles)
            {
                tileToBuild = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(specialTileForColumn, TileColorType.None);
            }

            return tileToBuild;
        }

        protected override Match3BoardPiece GetBoardPieceDefaultForAction(List<DefaultTile> tileList)
        {
            Match3BoardPiece boardPiece = null;

            DefaultTile lastTile = GetLastTile(tileList);

            // The last tile's piece wins whenever it can take a spawned tile.
            if (lastTile != null && lastTile.BoardPiece != null && lastTile.BoardPiece.AllowSpawnTile())
            {
                return lastTile.BoardPiece;
            }

            int tileListCount = tileList.Count;
            // Search starts at ceil(count / 2), for example index 3 for five tiles or index 2 for
            // four tiles.
            int middleIndex = Mathf.CeilToInt(tileListCount / 2f);

            int indexA = middleIndex;
            int indexB = middleIndex;

            // Each step tries A first and then B, with A moving toward index 0 and B toward the
            // end. With five tiles the order is 3, 3, 2, 4, 1, 0. The result is null if no piece
            // allows spawning.
            while (indexA >= 0)
            {
                Match3BoardPiece pieceA = null;
                Match3BoardPiece pieceB = null;

                if (indexA >= 0)
                {
                    pieceA = tileList[indexA].BoardPiece;
                }

                if (indexB < tileListCount)
                {
                    pieceB = tileList[indexB].BoardPiece;
                }

                // Quedarnos con la pieza A si la podemos utilizar para spawnear el tile
                if (pieceA != null && pieceA.AllowSpawnTile())
                {
                    boardPiece = pieceA;
                    break;
                }
                // If not, pieza B si la podemos utilizar para spawnear el tile
                else if (pieceB != null && pieceB.AllowSpawnTile())
                {
                    boardPiece = pieceB;
                    break;
                }

                indexB++;
                indexA--;
            }

            return boardPiece;
        }

        protected List<DefaultTile> GetTilesForRule(List<DefaultTile> originalTiles, List<DefaultTile> filterTiles)
        {
            // Example: a group of five with a line of three leaves two outside, so all five are
            // kept; a line of four leaves one outside, so only the four are kept.
            if (originalTiles.Count - filterTiles.Count >= 2)
            {
                return originalTiles;
            }

            return filterTiles;
        }

        /// <summary>
        /// Tiles are bucketed by row and by column, and the largest bucket of each kind is
        /// returned. On a tie, the first bucket reached in dictionary enumeration wins. An empty
        /// input leaves both outputs null, because no bucket beats the starting count of -1.
        /// </summary>
        private void GetHorizontalAndVerticalTiles(List<DefaultTile> tileList, out List<DefaultTile> horizontalTileList, out List<DefaultTile> verticalTileList)
        {
            horizontalTileList = new List<DefaultTile>();
            verticalTileList = new List<DefaultTile>();

            horizontalTileDict.Clear();
            verticalTileDict.Clear();

            for (int i = 0; i < tileList.Count; i++)
            {
                DefaultTile tile = tileList[i];

                // Each tile must sit on a board piece, since its row and column come from that
                // piece.
                int rowIndex = tile.BoardPiece.BoardPosition.row;
                int colIndex = tile.BoardPiece.BoardPosition.col;

                // Agregamos los tiles a la lista de la fila en particular
                List<DefaultTile> currentList = null;
                if (horizontalTileDict.TryGetValue(rowIndex, out currentList))
                {
                    // A tile listed twice in the input is stored only once in its bucket.
                    if (!currentList.Contains(tile))
                    {
                        currentList.Add(tile);
                    }
                }
                else
                {
                    currentList = new List<DefaultTile>();
                    currentList.Add(tile);

                    horizontalTileDict.Add(rowIndex, currentList);
                }

                // Agregamos los tiles a la lista de una columna en particular
                currentList = null;
                if (verticalTileDict.TryGetValue(colIndex, out currentList))
                {
                    if (!currentList.Contains(tile))
                    {
                        currentList.Add(tile);
                    }
                }
                else
                {
                    currentList = new List<DefaultTile>();
                    currentList.Add(tile);

                    verticalTileDict.Add(colIndex, currentList);
                }
            }

            // Obtenemos el conjunto de tiles mas grande de la línea HORIZONTAL
            int maxTilesInLineList = -1;
            List<DefaultTile> horizontalTileListWithMax = null;
            foreach(List<DefaultTile> tiles in horizontalTileDict.Values)
            {
                if (tiles.Count > maxTilesInLineList)
                {
                    maxTilesInLineList = tiles.Count;
                    horizontalTileListWithMax = tiles;
                }
            }

            // Guardamos la lista de tiles que pertenecen a la misma fila como el numero maximo
            horizontalTileList = horizontalTileListWithMax;

            // Obtenemos el conjunto de tiles mas grande de la línea VERTICAL
            maxTilesInLineList = -1;
            List<DefaultTile> verticalTileListWithMax = null;
            foreach (List<DefaultTile> tiles in verticalTileDict.Values)
            {
                if (tiles.Count > maxTilesInLineList)
                {
                    maxTilesInLineList = tiles.Count;
                    verticalTileListWithMax = tiles;
                }
            }

            // Guardamos la lista de tiles que pertenecen a la misma columna como el numero maximo
            verticalTileList = verticalTileListWithMax;

        }
    }
}
