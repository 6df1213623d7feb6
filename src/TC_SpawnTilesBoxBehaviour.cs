/*
 * Caps the spawner's in-board tile count at the remaining bottles of a wine box on the same
 * object, or zero without one.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using UnityEngine;

public class TC_SpawnTilesBoxBehaviour : SpawnTilesBoardControllerBehaviour {

    public override int GetMaxInBoardTiles()
    {
        TC_TileWineBox box = GetComponent<TC_TileWineBox>();
        if (box != null)
        {            
            return box.RemainingBottles;
        }

        return 0;
    }
}
