/*
 * Completes whenever any tile in the group is a bomb, column, row or colour-bomb special. Raising
 * it fires a static event and, by default, destroys every group tile not already being destroyed.
 */
using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Utils.Extensions;
using Pelmelio.Core.Types;
using UnityEngine;



namespace Pelmelio.Core.Finder
{
    public class SpecialTilesMatchRule : MatchRuleBase
    {
        /// <summary>
        /// Static event, so subscribers hear from every instance of this rule.
        /// </summary>
        public static event Action<MatchRuleBase> OnSpecialMatchRuleRaised;

        protected override bool CheckRuleEnabled()
        {
            // The base check runs but its result is ignored, so this rule always counts as
            // enabled.
            base.CheckRuleEnabled();

            // Si ya tenemos un match de tiles especiales, no se puede detonar por el motivo que sea
            return true;
        }

        public override bool IsMatchWith(DefaultTile TileA, DefaultTile TileB)
        {
            return base.IsMatchWith(TileA, TileB);
        }

        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            bool ruleEnabled = CheckRuleEnabled();

            bool hasValidTile = false;
            if (tilesList != null && tilesList.Count > 0)
            {
                // The scan stops at the first special tile found. A null or empty list yields
                // false.
                for (int i = 0, last = tilesList.Count; i < last && !hasValidTile; i++)
                {
                    DefaultTile tile = tilesList[i];
                    hasValidTile = HasValidTileType(tile);
                }
            }

            return ruleEnabled && hasValidTile;
        }

        public override void RaiseMatchActions(List<DefaultTile> tileList, bool avoidSpecials = false, bool destroyTileList = true)
        {
            if (tileList != null)
            {
                // The event fires before any destruction and also fires when destroyTileList is
                // false.
                if (OnSpecialMatchRuleRaised != null)
                {
                    OnSpecialMatchRuleRaised(this);
                }

                if(destroyTileList)
                {
                    foreach (DefaultTile tile in tileList)
                    {
                        // Tiles already being destroyed by another effect are skipped.
                        if (!tile.IsDestroying)
                        {
                            tile.Destroy(this, false, true, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change which tile types count as special.
        /// </summary>
        public virtual bool HasValidTileType(DefaultTile tile)
        {
            bool isValidTile = false;

            isValidTile = tile.TileType == TileType.SPECIAL_BOMB ||
                tile.TileType == TileType.SPECIAL_COLUMN ||
                tile.TileType == TileType.SPECIAL_ROW ||
                tile.TileType == TileType.SPECIAL_BOMB_COLOR;

            return isValidTile;
        }
    }
}
