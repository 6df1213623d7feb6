/*
 * An objective destroyer effect that, once its own destruction action ends, drops a second destroy
 * effect onto the first objective tile. Init records which special type it was combined with and
 * which effectsToSpawn entry matches the triggering tiles. Execute, after executeDelay, plays
 * particles and sound, gathers affected and neighbour elements and runs the destruction action.
 * When that action completes, InstanceEffect waits half a second, instantiates a random prefab
 * from the chosen entry, and places and executes it on that tile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Utils;
using UnityEngine;

public class TC_ObjectiveDropperElementEffect : TC_ObjectiveDestroyerElementEffect
{
    public List<SpawnEffectForTile> effectsToSpawn;
    protected SpawnEffectForTile effectCandidate;
    protected string combineWithTrigger = string.Empty;

    public override void Init(List<DefaultTile> tilesList)
    {
        base.Init(tilesList);

        foreach (var tile in tilesList)
        {
            // The trigger name is set only while still empty, so the first row, column or bomb
            // special among the tiles decides it.
            if (string.IsNullOrEmpty(combineWithTrigger))
                if (tile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_ROW ||
                    tile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_COLUMN ||
                    tile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_BOMB)
                {
                    combineWithTrigger = tile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_BOMB
                        ? "BombTile"
                        : "DirectionalDestroyTile";
                }
            
            if (effectsToSpawn.Count > 0)
            {
                foreach (var _eff in effectsToSpawn)
                {
                    if (tile.TileType == _eff.sourceTileType)
                    {
                        effectCandidate = _eff;
                        // Returning here ends the whole scan: the first tile whose type matches an
                        // entry picks effectCandidate, and later tiles are not checked for a
                        // trigger.
                        return;
                    }
                }
            }
        }
    }

    public override void Execute(Match3BoardElement elementPosition,
        System.Action<AbstractDestroyElementEffect> onFinish)
    {
        this.DoAfterSeconds(executeDelay, () =>
        {
            var particlesChilds = transform.GetComponentsInChildren<ParticleSystem>();
            foreach (var particlesChild in particlesChilds)
            {
                particlesChild.Play();
            }
        
            SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_OBJECTIVE_DESTROYER_INIT);
            
            Singleton<Match3BoardGameLogic>.Instance.IncrementCanWinLoseGame();
            
            if (onFinish != null)
                OnFinishEffect = onFinish;

            BoardElement = elementPosition;
            GetAffectedElements();
            RaiseOnEffectStart();
            
            // Neighbours are collected only for a positive expansiveRatio, and after the affected
            // elements, which they must exclude.
            if(expansiveRatio > 0)
                GetNeighboursElements();

            StartCoroutine(DoEffectAction((effect) =>
            { 
                StartCoroutine(InstanceEffect());
                RaiseOnEffectEnd();
            }));
        });
    }

    protected IEnumerator InstanceEffect()
    {
        yield return new WaitForSeconds(0.5f);
        var dropEffect = GetEffectForCombo();
        // GetEffectForCombo gives null when the chosen prefab slot is empty or when Init found no
        // matching type; then nothing is dropped.
        if (dropEffect == null)
            yield break;
        // Requires at least one objective tile; the effect sits 0.3 units toward negative z from
        // that tile's board piece.
        dropEffect.transform.position = objectiveTiles.ToArray()[0].BoardPiece.transform.position + Vector3.forward * -0.3f;
        dropEffect.transform.rotation = Quaternion.identity;
        
        // The dropped effect gets no tile list and no finish callback.
        dropEffect.Init(null);
        dropEffect.Execute(objectiveTiles.ToArray()[0].BoardPiece, null);
    }

    protected override void ShockwaveAffectedElement(Match3BoardElement element)
    {
        // Only board pieces with a tile and a view react; the shockwave's origin is this effect's
        // centre element.
        var defaultTile = element is Match3BoardPiece ? (element as Match3BoardPiece).Tile : null;

        if (defaultTile != null && defaultTile.view != null)
        {
            defaultTile.view.AffectedByShockwave(BoardElement.transform.localPosition);
        }
    }
    
    protected override void GetNeighboursElements()
    {
        // Get all neighbour elements for those being directly affected
        foreach (var element in AffectedElements)
        {
            // Every affected element must be a Match3BoardPiece. If A and B are affected and A
            // links to B and C, only C is added, and only once.
            foreach (Match3BoardPiece neighbour in (element as Match3BoardPiece).links)
            {
                if (neighbour != null && !AffectedElements.Contains(neighbour) && !NeigbourElements.Contains(neighbour) &&
                    neighbour != BoardElement)
                {
                    NeigbourElements.Add(neighbour);
                }
            }
        }
    }

    protected virtual AbstractDestroyElementEffect GetEffectForCombo()
    {
        if (effectCandidate == null)
            return null;
        // The integer overload excludes the upper bound, so three prefabs give an index of 0, 1 or
        // 2.
        var _select = UnityEngine.Random.Range(0, effectCandidate.effectsRandomToSpawn.Count);
        AbstractDestroyElementEffect _spawnedEffect = null;
        if (effectCandidate.effectsRandomToSpawn[_select] != null)
        {
            _spawnedEffect = Instantiate(effectCandidate.effectsRandomToSpawn[_select]).transform.GetComponent<AbstractDestroyElementEffect>();
        }

        return _spawnedEffect;
    }

    protected override void CombineWithTrigger(GameObject objectToAnimate = null)
    {
        if (!string.IsNullOrEmpty(combineWithTrigger) && objectToAnimate != null)
        {
            // The object must hold a child named by the recorded trigger.
            objectToAnimate.transform.Find(combineWithTrigger).gameObject.SetActive(true);
        }
    }
}
