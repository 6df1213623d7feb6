/*
 * Accepts a group of normal tiles only when a straight run of at least MinTiles tiles shares a
 * column or a row with the group's first tile. It then trims the caller's list in place down to
 * that run. The column run is tested before the row run. pointsPerTile is a tunable value that
 * InitWith copies from another rule of the same type.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class MatchRulePoints : MatchRuleBase
    {
        public float pointsPerTile = 100;

        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            bool ruleEnabled = CheckRuleEnabled() && tilesList.Count >= MinTiles && AreNormalTiles(tilesList);

            if (!ruleEnabled)
            {
                return false;
            }

            // Both runs are measured against the first tile. For tiles at (2,1), (2,2), (3,1) and
            // (4,1), the vertical run is the three tiles in column 1 and the horizontal run is the
            // two tiles in row 2.
            List<DefaultTile> verticalsList = CheckVerticals(tilesList);
            List<DefaultTile> horizontalsList = CheckHorizontals(tilesList);

            bool haslines = false;

            if (verticalsList.Count >= MinTiles)
            {
                // Walking backwards keeps the indices still to be visited valid while tiles are
                // removed.
                for (int i = tilesList.Count - 1; i >= 0; i--)
                {
                    DefaultTile tile = tilesList[i];

                    if (!verticalsList.Contains(tile))
                    {
                        tilesList.Remove(tile);
                    }
                }
                haslines = true;
            }
            else if (horizontalsList.Count >= MinTiles)
            {
                for (int i = tilesList.Count - 1; i >= 0; i--)
                {
                    DefaultTile tile = tilesList[i];

                    if (!horizontalsList.Contains(tile))
                    {
                        tilesList.Remove(tile);
                    }
                }
                haslines = true;
            }

            return ruleEnabled && haslines;
        }

        public override void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true)
        {
            base.RaiseMatchActions(tileList, avoidSpecials, destroyTileList);
        }

        public override void InitWith(MatchRuleBase other)
        {
            base.InitWith(other);

            // Values from a rule of another type leave pointsPerTile unchanged.
            if (other != null && other is MatchRulePoints)
            {
                MatchRulePoints otherTyped = (MatchRulePoints)other;
                this.pointsPerTile = otherTyped.pointsPerTile;
            }
        }

        protected List<DefaultTile> CheckVerticals(List<DefaultTile> tilesList)
        {
            List<DefaultTile> verticals = new List<DefaultTile>();
            int firstTileNum = -1;

            foreach (DefaultTile item in tilesList)
            {
                int currentNum = item.BoardPiece.BoardPosition.col;
                // The sentinel -1 locks onto the first tile's column. Later tiles join only if
                // they share that column, whether or not they are adjacent.
                if (firstTileNum == -1 || firstTileNum == currentNum)
                {
                    verticals.Add(item);
                    firstTileNum = currentNum;
                }
            }
            return verticals;
        }

        protected List<DefaultTile> CheckHorizontals(List<DefaultTile> tilesList)
        {
            List<DefaultTile> horizontals = new List<DefaultTile>();
            int firstTileNum = -1;

            foreach (DefaultTile item in tilesList)
            {
                int currentNum = item.BoardPiece.BoardPosition.row;
                if (firstTileNum == -1 || firstTileNum == currentNum)
                {
                    horizontals.Add(item);
                    firstTileNum = currentNum;
                }
            }
            return horizontals;
        }

        protected bool IsInSameRow(List<DefaultTile> tileList)
        {
            // The list must be non-empty, since the first tile's row is read before the loop.
            int firstRow = tileList[0].BoardPiece.BoardPosition.row;


            foreach (DefaultTile tile in tileList)
            {
                if (firstRow != tile.BoardPiece.BoardPosition.row)
                {
                    return false;
                }
            }

            return true;
        }

        protected bool IsInSameColumn(List<DefaultTile> tileList)
        {
            int firstColumn = tileList[0].BoardPiece.BoardPosition.col;

            foreach (DefaultTile tile in tileList)
            {
                if (firstColumn != tile.BoardPiece.BoardPosition.col)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
