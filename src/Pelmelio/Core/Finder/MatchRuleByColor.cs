/*
 * Match rule that completes only when the base conditions hold and every tile has the configured
 * tileColor; copying from another MatchRuleByColor also takes its colour.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class MatchRuleByColor : MatchRuleBase
    {
        public TileColorType tileColor;

        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            return base.RuleCompleted(ref tilesList) &&
              allSameColor(tilesList, tileColor);
        }

        /// <summary>
        /// Stops at the first tile of another colour; an empty list passes, which leaves the length
        /// test to the base rule.
        /// </summary>
        protected bool allSameColor(List<DefaultTile> tilesList, TileColorType c)
        {
            for (int i = 0; i < tilesList.Count; i++)
            {
                if (tilesList[i].TileColor != c)
                {
                    return false;
                }
            }
            return true;
        }

        public override void InitWith(MatchRuleBase other)
        {
            base.InitWith(other);
            // The colour is copied only from another by-colour rule; any other rule leaves
            // tileColor unchanged.
            if (other != null && other is MatchRuleByColor)
            {
                var rule = (MatchRuleByColor)other;
                this.tileColor = rule.tileColor;
            }
        }
    }
}
