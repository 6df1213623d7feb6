/*
 * Matches groups that contain non-normal tiles. It completes when at least MinTiles combo tiles
 * that were not moved by input are present. Whenever it is enabled, it cuts the caller's list down
 * to its first tile, whether or not it completes. It never pairs two tiles and raises no match
 * actions.
 */
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class MatchRuleSpecial : MatchRuleBase
    {
        protected int counterSpecials = 0;
        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            bool ruleEnabled = CheckRuleEnabled() && !AreNormalTiles(tilesList);

            if (!ruleEnabled)
            {
                return false;
            }

            counterSpecials = 0;
            foreach (DefaultTile tile in tilesList)
            {
                // Combo tiles the player moved do not count toward MinTiles.
                if (tile is ComboTileBase && !tile.movedByInput)
                {
                    counterSpecials++;
                }
            }

            bool isCompleted = ruleEnabled && !(counterSpecials < MinTiles);

            // Runs whether or not the rule completed, leaving only the first tile in the caller's
            // list.
            tilesList.RemoveRange(1, tilesList.Count - 1);

            return isCompleted;
        }

        public override bool IsMatchWith(DefaultTile TileA, DefaultTile TileB)
        {
            return false;
        }

        public override void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true)
        {
        }

        public override void InitWith(MatchRuleBase other)
        {
            base.InitWith(other);
        }
    }
}
