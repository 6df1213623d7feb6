/*
 * Color bomb tile. When it is swapped, it decides which color to clear from the tile it was
 * swapped with, then runs its destroy effect itself instead of through the base destruction path.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Types;
using UnityEngine;

public class TC_ColorBombTile : DestroyTilesByColor
{
    public DefaultTile combinedTile;

    public override void InitComponent(bool forceInit = false)
    {
        base.InitComponent(forceInit);

        // for sound
        SoundManager.Instance.PlaySound(SoundEvents.TILE_CREATION_COLOR_BOMB);
    }

    public override void RaiseEventSwitchSuccess(DefaultTile neighborTile)
    {
        // A swap with no neighbour destroys a random color. A plain colored tile fixes that color.
        // Any other tile, such as a special, leaves the current color settings unchanged.
        if (neighborTile == null)
        {
            randomColor = true;
        }
        else if (neighborTile.TileType == TileType.Default &&
                 neighborTile.TileColor != TileColorType.None)
        {
            destroyColor = neighborTile.TileColor;
            randomColor = false;
        }

        combinedTile = neighborTile;
        base.RaiseEventSwitchSuccess(neighborTile);
    }

    public override bool CanBeMatchedWith(DefaultTile tile)
    {
        // Matches any tile that has a color, whatever its type.
        return tile.TileColor != TileColorType.None;
    }

    protected override void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, System.Action endCallback)
    {
        // The effect is initialised with no tile list before the color is pushed into it.
        destructionInstance.Init(null);
        if (destructionInstance is TC_DestroyByColorElementEffect)
        {
            (destructionInstance as TC_DestroyByColorElementEffect).SetDestroyColor(destroyColor, randomColor);
        }

        // Runs the effect at this tile's own piece; endCallback fires once the effect reports it
        // has finished.
        destructionInstance.Execute(BoardPiece, effect =>
            {
                if (endCallback != null)
                {
                    endCallback();
                }
            });
    }
}
