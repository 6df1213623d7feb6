using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using UnityEngine;

/// <summary>
/// Lets a colour bomb's blast reach a tile no match can: when the blast destroys a tile on a cell
/// next to this tile's cell, this tile is hit too.
/// </summary>
public class DestroyByColorBombNeigbourListener : MonoBehaviour
{
    private DefaultTile tile;

    private void Awake()
    {
        tile = GetComponent<DefaultTile>();
    }

    private void OnEnable()
    {
        Match3BoardElement.OnStartElementDestroy += HandleOnStartElementDestroy;
    }

    private void OnDisable()
    {
        Match3BoardElement.OnStartElementDestroy -= HandleOnStartElementDestroy;
    }

    private void HandleOnStartElementDestroy(Match3BoardElement element)
    {
        DefaultTile destroyedTile = element as DefaultTile;
        if (tile == null || destroyedTile == null || destroyedTile == tile || !(destroyedTile.sourceDestroy is DestroyByColorElementEffect || destroyedTile.sourceDestroy is TC_DestroyByColorElementEffect))
        {
            return;
        }
        if (tile.BoardPiece != null && tile.BoardPiece.IsAdjacentTo(destroyedTile.BoardPiece) && !tile.IsDestroying)
        {
            tile.Destroy(destroyedTile.sourceDestroy);
        }
    }
}
