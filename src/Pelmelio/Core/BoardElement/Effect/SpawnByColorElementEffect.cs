/*
 * A colour effect that targets the board's predominant colour and leaves a spawned effect behind
 * on each cell it destroys. Init picks effectCandidate, the first SpawnEffectForTile entry whose
 * sourceTileType matches a tile in tileList. GetAffectedElements then sets destroyColor and
 * gathers the matching pieces. Each DestroyAffectedElement call instantiates one random prefab
 * from that candidate and executes it at the destroyed cell.
 */
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class SpawnByColorElementEffect : DestroyByColorElementEffect
    {
        public List<SpawnEffectForTile> effectsToSpawn;

        protected SpawnEffectForTile effectCandidate;

        public override void Init(System.Collections.Generic.List<DefaultTile> tileList)
        {
            base.Init(tileList);

            // tileList and effectsToSpawn must be non-null here. Tiles are checked in list order
            // and the first match ends Init; with no match, effectCandidate keeps its previous
            // value.
            foreach (var tile in tileList)
            {
                if (effectsToSpawn.Count > 0)
                {
                    foreach (var effectToSpawn in effectsToSpawn)
                    {
                        if (tile.TileType == effectToSpawn.sourceTileType)
                        {
                            effectCandidate = effectToSpawn;
                            return;
                        }
                    }    
                }
            }
        }

        public override void SetDestroyColor(TileColorType color, bool random = false)
        {
            randomColor = random;
            if (randomColor)
            {
                // Unlike the base class, this random pick does not skip colours used by other
                // active effects.
                var availableColors = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetAvailableColors();
                destroyColor = availableColors[Random.Range(0, availableColors.Count)];
            }
            else
            {
                destroyColor = color;
            }
        }
        

        public override void GetAffectedElements()
        {
            // This replaces any colour set through SetDestroyColor, so the colour used is the
            // predominant one at the time of this call.
            destroyColor = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController
                .GetPredominantColorInBoard(true);
            Debug.LogError("SpawnByColor: Destruction Color: " + destroyColor);
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyCancellableActionToAll(OnIterateNode, true);
        }

        private bool OnIterateNode(Match3BoardPiece boardPiece)
        {
            DefaultTile tile = boardPiece.Tile;
            // Unlike the base class, tiles with an owner are not excluded.
            if (tile != null && tile != this
                && tile.TileColor == destroyColor
                && tile.TileType == TileType.None)
            {
                AffectedElements.Add(boardPiece);
            }

            return true;
        }

        protected override void DestroyAffectedElement(Match3BoardElement element, bool forceDestroy = false, bool useEffect = true)
        {
            base.DestroyAffectedElement(element, forceDestroy, useEffect);
            // One fresh effect is created per destroyed cell, after the base destruction, and its
            // finish callback does nothing.
            AbstractDestroyElementEffect boardEffect = GetEffectForCombo();
            if (boardEffect != null)
            {
                boardEffect.gameObject.SetActive(true);
                boardEffect.transform.position = element.transform.position;
                boardEffect.Init(null);

                boardEffect.Execute(element, effectExecuted => { });
            }
        }

        /// <summary>
        /// Yields no effect when effectCandidate is not set; otherwise its list must be non-empty.
        /// A null prefab entry yields no effect.
        /// </summary>
        protected virtual AbstractDestroyElementEffect GetEffectForCombo()
        {
            if (effectCandidate == null)
            {
                return null;
            }
            int candidate = Random.Range(0, effectCandidate.effectsRandomToSpawn.Count);
            AbstractDestroyElementEffect boardEffect = null;
            if (effectCandidate.effectsRandomToSpawn[candidate] != null)
            {
                var asset = Instantiate(effectCandidate.effectsRandomToSpawn[candidate]).transform;
                // The instance stays inactive until DestroyAffectedElement has placed it and
                // switches it on.
                asset.gameObject.SetActive(false);
                boardEffect = asset.GetComponent<AbstractDestroyElementEffect>();
            }

            return boardEffect;
        }
    }
}
