/*
 * Destroys combined special tiles so that only the first tile of the combination's master type
 * plays its destroy effect. When the two types have no defined result, it falls back to the base
 * behaviour.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Finder;
using System.Collections.Generic;
using UnityEngine;

public class TC_ComboMatchRuleTilesCombined : ComboMatchRuleTilesCombined
{
    bool effectUsed;

    public TC_ComboMatchRuleTilesCombined()
    {
    }

    

    public override void DestroyComboTiles(List<DefaultTile> tileList)
    {


        effectUsed = false;
        // Only the first two tiles decide the result, so the list must hold at least two.
        ComboTilesResult resultCombination = GetResultForCombination(tileList[0].TileType, tileList[1].TileType);

        if (resultCombination == null)
        {
            Debug.Log("TC_ComboMatchRuleTilesCombined - ComboTilesResult es NULO");
            base.DestroyComboTiles(tileList);
            return;
        }

        foreach (var tileToDestroy in tileList)
        {
            bool useEffect = false;
            // The flag is reset on each call, so if both tiles have the master type, only the
            // first in list order gets the effect.
            if (tileToDestroy.TileType == resultCombination.master && !effectUsed)
            {
                useEffect = true;
                effectUsed = true;
            }
            tileToDestroy.ForceUseEffect(useEffect);
            tileToDestroy.Retain(this, true);
            tileToDestroy.Destroy(this, true, false, null);
        }
    }

}
