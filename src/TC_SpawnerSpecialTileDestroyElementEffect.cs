/*
 * Destruction effect whose only target is the destroyed tile's own board piece, where it spawns a
 * colorless tile of spawnType instead of destroying anything.
 */
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.BoardElement.Manager;
using Pelmelio.Core.BoardElement.Tile;
using Pelmelio.Core.Data.Factory;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Elrivio.Tools;
using UnityEngine;

public class TC_SpawnerSpecialTileDestroyElementEffect : BaseDestroyElementEffect
{
	/// <summary>
	/// Filled in by TC_SpawnerSpecialTile.PlayDestructionEffect before the effect plays.
	/// </summary>
	[HideInInspector] public TileType spawnType;
	public override void GetAffectedElements()
	{
		Match3BoardPiece boardPiece = (this.BoardElement as DefaultTile).BoardPiece;
    	this.AffectedElements.Add(boardPiece);
	}
	
	protected override void DestroyAffectedElement(Match3BoardElement element, bool forceDestroy = false, bool useEffect = true)
	{
		// forceDestroy and useEffect are ignored; the element is expected to be a
		// Match3BoardPiece.
		var boardPiece = element as Match3BoardPiece;
		Match3BoardGameLogic.Instance.CurrentBoardData.BoardRenderer.SpawnSafelySpecificTileAt(boardPiece.BoardCoord, this.spawnType, TileColorType.None);
	}
    
}
