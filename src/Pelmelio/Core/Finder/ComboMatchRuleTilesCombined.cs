/*
 * Match rule for two combo tiles swapped together. A configured pair of tile types, in either
 * order, decides whether the tiles combine and whether the outcome is a new tile or a destroy
 * effect. RuleCompleted checks the pair through BothTilesAreCombinable, which records in
 * shouldInstanceEffect whether an effect is configured. RaiseMatchActions reads that field later,
 * so it relies on RuleCompleted having run for the same pair. It locks both board pieces, destroys
 * the source tiles, and unlocks the pieces after the configured delay, either straight away or
 * once the effect's callback fires.
 */
using Pelmelio.Core.BoardElement;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Finder
{
    public class ComboMatchRuleTilesCombined : MatchRuleComboBase
    {
        [SerializeField]
        public List<ComboTilesResult> listComboTilesCombination;
        /// <summary>
        /// When false, RuleCompleted always fails.
        /// </summary>
        public bool active = true;
        /// <summary>
        /// Set only by BothTilesAreCombinable and read in RaiseMatchActions; a failed check leaves
        /// the previous value in place.
        /// </summary>
        private bool shouldInstanceEffect;

        public virtual void DestroyComboTiles(List<DefaultTile> tileList)
        {
            foreach (DefaultTile tile in tileList)
            {
                tile.Retain(this, true);
                tile.Destroy(this, true, false, null);
            }
        }

        /// <summary>
        /// Two tiles that the input just swapped match when their pair has a combination,
        /// whatever their colours.
        /// </summary>
        public override bool IsMatchWith(DefaultTile TileA, DefaultTile TileB)
        {
            return (TileA.movedByInput && TileB.movedByInput && this.CanBeMatched(TileA, TileB)) || base.IsMatchWith(TileA, TileB);
        }

        public override bool RuleCompleted(ref List<DefaultTile> tilesList)
        {
            bool ruleEnabled = this.CheckRuleEnabled();
            // Needs exactly MinTiles tiles and reads tiles 0 and 1, so MinTiles must be at least
            // 2. The combinability check runs only after the enabled, active and count tests pass,
            // so only then can shouldInstanceEffect change.
            return ruleEnabled && this.active && (tilesList.Count == this.MinTiles && this.BothTilesAreCombinable(tilesList)) && tilesList[0].tileMovedByUser;
        }

        protected override DefaultTile GetTileForCombo(List<DefaultTile> tileList)
        {
            // Returns null when the pair's result is an effect, so no tile is created; otherwise
            // asks the board's provider for a colourless tile of the result type.
            ComboTilesResult resultForCombination = this.GetResultForCombination(tileList[0].TileType, tileList[1].TileType);
            if (resultForCombination.effectResultPrefab != null)
                return null;
            else
                return Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(resultForCombination.tileTypeResult, Pelmelio.Core.Types.TileColorType.None);
        }

        /// <summary>
        /// Replaces the base behaviour entirely: no match sound and no OnMatchRuleRaised event, and
        /// destroyTileList is ignored.
        /// </summary>
        public override void RaiseMatchActions(
          List<DefaultTile> tileList,
          bool avoidSpecials = false,
          bool destroyTileList = true)
        {
            // With avoidSpecials set nothing runs, not even the combo event.
            if (avoidSpecials)
                return;
            // Raised before the result lookup, so listeners hear of the combo even when no entry
            // matches and the method stops below.
            if (MatchRuleComboBase.OnMatchComboCreated != null)
                MatchRuleComboBase.OnMatchComboCreated(this);
            ComboTilesResult resultForCombination = this.GetResultForCombination(tileList[0].TileType, tileList[1].TileType);
            if (resultForCombination == null)
                return;
            List<Pelmelio.Core.BoardElement.Match3BoardElement> comboTilesToCombine = new List<Pelmelio.Core.BoardElement.Match3BoardElement>();
            comboTilesToCombine.Add(tileList[0].BoardPiece);
            comboTilesToCombine.Add(tileList[1].BoardPiece);
            // Locks both pieces at once so nothing else acts on them while the combo resolves.
            // Every branch below schedules the matching unlock, the effect branch through its
            // callback.
            this.LockElements(0.0f, true, comboTilesToCombine);
            float delay = resultForCombination.delayToUnlockSources;
            Pelmelio.Core.BoardElement.Match3BoardPiece boardPieceMovedByInput = this.GetBoardPieceMovedByInput(comboTilesToCombine);
            if (boardPieceMovedByInput == null)
            {
                Debug.LogError("trying to combine combos: " + comboTilesToCombine.Count + " failed");
                this.LockElements(delay, false, comboTilesToCombine);
            }
            else
            {
                // When the combination yields a tile and no effect, the method ends here and the
                // pieces are unlocked after the delay.
                this.DestroyComboTiles(tileList);
                if (!this.shouldInstanceEffect)
                {
                    this.LockElements(delay, false, comboTilesToCombine);
                    return;
                }
                // The board provider supplies the effect for the configured prefab; when none
                // comes back, the pieces are just unlocked.
                Pelmelio.Core.BoardElement.Effect.AbstractDestroyElementEffect effectForCombo = this.GetEffectForCombo(tileList);
                if (effectForCombo == null)
                {
                    this.LockElements(delay, false, comboTilesToCombine);
                    return;
                }
                // The effect is placed on the piece the player moved and given the tiles and the
                // entry's affectedRatio before Execute. The unlock delay counts from when Execute
                // invokes the callback.
                effectForCombo.gameObject.SetActive(true);
                effectForCombo.transform.position = boardPieceMovedByInput.transform.position;
                effectForCombo.Init(tileList);
                effectForCombo.affectedRatio = resultForCombination.affectedRatio;
                effectForCombo.Execute(boardPieceMovedByInput, effectCallback => this.LockElements(delay, false, comboTilesToCombine));
            }
        }

        /// <summary>
        /// Reads only tiles 0 and 1. A pair counts as combinable when its entry names an effect
        /// prefab or a result type other than NotAssigned; an entry with neither counts as no
        /// combination.
        /// </summary>
        private bool BothTilesAreCombinable(List<DefaultTile> tileList)
        {
            bool combinable = false;
            if (tileList[0] != null && tileList[1] != null)
            {
                ComboTilesResult resultForCombination = this.GetResultForCombination(tileList[0].TileType, tileList[1].TileType);
                if (resultForCombination != null && (resultForCombination.effectResultPrefab != null || resultForCombination.tileTypeResult != Pelmelio.Core.Types.TileType.NotAssigned))
                {
                    combinable = true;
                    this.shouldInstanceEffect = resultForCombination.effectResultPrefab != null;
                }
            }
            return combinable;
        }

        protected virtual Pelmelio.Core.BoardElement.Effect.AbstractDestroyElementEffect GetEffectForCombo(List<DefaultTile> tileList)
        {
            ComboTilesResult resultForCombination = this.GetResultForCombination(tileList[0].TileType, tileList[1].TileType);
            if (resultForCombination.effectResultPrefab != null)
                return Pelmelio.Core.Utils.Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetDestroyEffect(resultForCombination.effectResultPrefab);
            return null;
        }

        /// <summary>
        /// Keeps the last element whose tile has tileMovedByUser set, so when both are flagged the
        /// second wins. Logs an error and returns null when none is flagged.
        /// </summary>
        protected Pelmelio.Core.BoardElement.Match3BoardPiece GetBoardPieceMovedByInput(List<Pelmelio.Core.BoardElement.Match3BoardElement> tileList)
        {
            Pelmelio.Core.BoardElement.Match3BoardPiece movedPiece = null;
            for (int index = 0; index < tileList.Count; ++index)
            {
                if ((tileList[index] as Pelmelio.Core.BoardElement.Match3BoardPiece).Tile.tileMovedByUser)
                    movedPiece = tileList[index] as Pelmelio.Core.BoardElement.Match3BoardPiece;
            }
            if (movedPiece == null)
            {
                Debug.LogError("not piece moved by user");
            }
            return movedPiece;
        }

        protected void LockElements(
          float delay,
          bool locked,
          List<Pelmelio.Core.BoardElement.Match3BoardElement> elements)
        {
            // A delay of exactly zero acts immediately and skips elements already in the requested
            // state; any other delay defers the change to a coroutine on this component.
            if (delay == 0.0)
            {
                foreach (Pelmelio.Core.BoardElement.Match3BoardElement element in elements)
                {
                    if (!locked)
                    {
                        if (element.IsLocked)
                            element.Unlock();
                    }
                    else if (locked && !element.IsLocked)
                        element.Lock();
                }
            }
            else
                this.StartCoroutine(this.LockElementsCoroutine(delay, locked, elements));
        }

        /// <summary>
        /// Unlike the immediate path, it calls Lock or Unlock without checking IsLocked first. As a
        /// Unity coroutine it stops if this component's object is disabled or destroyed before the
        /// wait ends.
        /// </summary>
        protected System.Collections.IEnumerator LockElementsCoroutine(
          float delay,
          bool locked,
          List<Pelmelio.Core.BoardElement.Match3BoardElement> elements)
        {
            yield return new WaitForSeconds(delay);
            foreach (Pelmelio.Core.BoardElement.Match3BoardElement element in elements)
            {
                if (!locked)
                    element.Unlock();
                else if (locked)
                    element.Lock();
            }
        }

        /// <summary>
        /// Returns the first entry whose first two tilesTypeToCombine match the two types in either
        /// order, or null. Example: an entry listing types A then B matches both (A, B) and (B, A).
        /// </summary>
        protected ComboTilesResult GetResultForCombination(
          Pelmelio.Core.Types.TileType type1,
          Pelmelio.Core.Types.TileType type2)
        {
            ComboTilesResult comboTilesResult = null;
            foreach (ComboTilesResult resultForCombination in this.listComboTilesCombination)
            {
                if (type1 == resultForCombination.tilesTypeToCombine[0] && type2 == resultForCombination.tilesTypeToCombine[1] || type2 == resultForCombination.tilesTypeToCombine[0] && type1 == resultForCombination.tilesTypeToCombine[1])
                {
                    comboTilesResult = resultForCombination;
                    break;
                }
            }
            return comboTilesResult;
        }

        /// <summary>
        /// Both tiles must be ComboTileBase and their types must have an entry; unlike
        /// BothTilesAreCombinable, this doesn't look at what the entry contains.
        /// </summary>
        public bool CanBeMatched(DefaultTile tile1, DefaultTile tile2)
        {
            bool canBeMatched = false;
            if (tile1 is ComboTileBase && tile2 is ComboTileBase)
                canBeMatched = this.GetResultForCombination(tile1.TileType, tile2.TileType) != null;
            return canBeMatched;
        }
    }
}
