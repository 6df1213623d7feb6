/*
 * An objective destroyer tile that plays its creation sound on init, hands an optional board
 * coordinate to its destruction effect, and on a successful swap with a row, column or bomb
 * special shows the matching child under goSpecialsPivot.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Data;
using UnityEngine;

public class TC_ObjectiveDestroyerTile : DestroyTargetTile
{
    public Transform goSpecialsPivot;
    
    /// <summary>
    /// Write-only; keeps its default unless CustomObjectiveToGo is set before destruction.
    /// </summary>
    private BoardCoord customObjectiveToGo = new BoardCoord(-1,-1);
    public BoardCoord CustomObjectiveToGo
    {
        set { customObjectiveToGo = value; }
    }
    
    public override void InitComponent(bool forceInit = false)
    {
        SoundManager.Instance.PlaySound(SoundEvents.TILE_CREATION_OBJECTIVE_DESTROYER);
        base.InitComponent(forceInit);
    }

    protected override void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, System.Action endCallback)
    {
        // Only a TC_ObjectiveDestroyerElementEffect receives the coordinate; any other effect goes
        // to the base unchanged.
        var objDestroyEffect = destructionInstance as TC_ObjectiveDestroyerElementEffect;
        if (objDestroyEffect != null)
            objDestroyEffect.CustomObjectiveToGo = customObjectiveToGo;
        
        base.PlayDestructionEffect(destructionInstance, endCallback);
    }

    public override void RaiseEventSwitchSuccess(DefaultTile neighborTile)
    {
        string triggerName = string.Empty;

        if (neighborTile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_ROW ||
            neighborTile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_COLUMN ||
            neighborTile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_BOMB)
        {
            triggerName = neighborTile.TileType == Pelmelio.Core.Types.TileType.SPECIAL_BOMB
                ? "BombTile"
                : "DirectionalDestroyTile";
            
            // Bomb swaps show BombTile, row and column swaps show DirectionalDestroyTile; the
            // pivot needs a child of that name.
            goSpecialsPivot.Find(triggerName).gameObject.SetActive(true);
        }
        
        
        base.RaiseEventSwitchSuccess(neighborTile);
    }
}
