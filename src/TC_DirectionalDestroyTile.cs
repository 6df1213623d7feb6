/*
 * A directional tile that picks which of two prefabs, a row clear or a column clear, becomes its
 * destroy effect, based on how the tile is being destroyed. On creation the pick is random and a
 * tap always picks the row prefab. A successful switch picks by the swap axis, and a hit from
 * another directional effect picks the axis perpendicular to that effect. The chosen prefab is
 * then fetched from the board's provider and placed at the destroyed element's position.
 */
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;
using Pelmelio.Core.Data;
using Pelmelio.Core.Input;


public class TC_DirectionalDestroyTile : DestroyLineTile
{
    public GameObject RowEffectPrefab;
    public GameObject ColumnEffectPrefab;

    public override void InitComponent(bool forceInit = false)
    {
        base.InitComponent(forceInit);
        SoundManager.Instance.PlaySound(SoundEvents.TILE_CREATION_DIRECTIONAL);
        // Starts with a random prefab, which later switch, tap or hit handling can overwrite
        // before the tile is destroyed.
        SelectEffectToSpawn(null, true, false);
    }

    protected override AbstractDestroyElementEffect InstanceDestructionEffect(Match3BoardElement elementPosition)
    {
        AbstractDestroyElementEffect effect = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetDestroyEffect(destroyEffectPrefab);
        Transform effectTransform = effect.transform;
        effectTransform.position = elementPosition.transform.position;

        return effect;
    }

    protected override void ElementDestroy(bool useEffect, System.Action onFinishDestroy = null)
    {
        // When the destroying source is a directional effect, the prefab is replaced before the
        // base destroy runs.
        if (this.sourceDestroy != null && this.sourceDestroy is AbstractDestroyElementEffect)
        {
            SelectEffectToSpawnWithEffect(this.sourceDestroy as AbstractDestroyElementEffect);
        }
        base.ElementDestroy(useEffect, onFinishDestroy);
    }

    public override void RaiseEventSwitchSuccess(DefaultTile neighborTile)
    {
        SelectEffectToSpawn(neighborTile); 
        base.RaiseEventSwitchSuccess(neighborTile);
    }

    protected override void DestroyOnTap()
    {
        SelectEffectToSpawn(null, false, true);
        base.DestroyOnTap();
    }

    /// <summary>
    /// defaultEffect takes precedence over random; with neither set, the switch rules below apply.
    /// </summary>
    protected void SelectEffectToSpawn(DefaultTile neighborTile, bool random = false, bool defaultEffect = false)
    {
        if (defaultEffect)
        {
            destroyEffectPrefab = RowEffectPrefab;
        }
        else if (!random) //Destruído por Switch
        {
            if(neighborTile != null)
            {
                BoardCoord neighbourPos = neighborTile.BoardPiece.BoardPosition;
                // A neighbour in the same column means a vertical swap, for example this tile at
                // (4, 2) with its neighbour at (3, 2), so the column prefab is chosen.
                if(this.BoardPiece.BoardPosition.col == neighbourPos.col)
                {
                    destroyEffectPrefab = ColumnEffectPrefab;
                }else
                {
                    destroyEffectPrefab = RowEffectPrefab;
                }
            }else
            {
                // Without a neighbour, the last drag direction from the switch input decides: top
                // or bottom gives a column clear, anything else a row clear.
                TileMoveDirection dragDirection = Singleton<AbstractTileInput>.GetInstance<TileSwitchInput>().LastDragMoveDirection;
                if (dragDirection == TileMoveDirection.Top || dragDirection == TileMoveDirection.Bottom)
                {
                    destroyEffectPrefab = ColumnEffectPrefab;
                }else
                {
                    destroyEffectPrefab = RowEffectPrefab;
                }
            }
        }else // Destruído por Match, BuildCanon, ComboDestroy
        {
            // The integer Random.Range excludes its upper bound, so this yields 0 or 1 with equal
            // odds.
            int random2Values = Random.Range(0, 2);
            destroyEffectPrefab = random2Values == 0 ? ColumnEffectPrefab : RowEffectPrefab;
        }
    }
    protected void SelectEffectToSpawnWithEffect(AbstractDestroyElementEffect effect)
    {
        if (effect != null && effect is TC_DirectionalDestroyElementEffect)
        {
            TC_DirectionalDestroyElementEffect directionalEffect = effect as TC_DirectionalDestroyElementEffect;
            // A row-clearing source makes this tile clear a column, and a column-clearing source
            // makes it clear a row, so chained effects cross each other.
            if (directionalEffect.destroyRow)
            {
                destroyEffectPrefab = ColumnEffectPrefab;
            }
            else
            {
                destroyEffectPrefab = RowEffectPrefab;
            }
        }
    }

    protected override void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, System.Action endCallback)
    {
        base.PlayDestructionEffect(destructionInstance, endCallback);
    }
}
