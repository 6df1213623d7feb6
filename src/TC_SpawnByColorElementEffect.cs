/*
 * Color bomb variant that targets the board's predominant color among plain tiles only. It spawns,
 * on each cleared piece, a random tile type from the entry in effectsToSpawn that matches a tile
 * given to Init.
 */
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using System.Collections.Generic;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;


public class TC_SpawnByColorElementEffect : TC_DestroyByColorElementEffect
{
	public List<SpawnEffectForTile> effectsToSpawn;

	protected SpawnEffectForTile effectCandidate;

	public override void Init(List<DefaultTile> tileList)
	{
		base.Init(tileList);

		// The first tile in tileList whose type has an entry picks the spawn set. If none match,
		// effectCandidate stays empty and SpawnComboInPosition spawns nothing.
		foreach (var t in tileList)
		{
			// Entries are checked in list order, so the first matching entry wins for a given
			// tile.
			if (effectsToSpawn.Count > 0)
			{
				foreach (var effect in effectsToSpawn)
				{
					if (t.TileType == effect.sourceTileType)
					{
						effectCandidate = effect;
						return;
					}
				}
			}
		}
	}

	protected override DefaultTile SpawnComboInPosition(Match3BoardElement element)
	{
		if (effectCandidate == null)
			return null;
		// Picks one prefab per piece, so each cleared piece can get a different tile type.
		var n = Random.Range(0, effectCandidate.effectsRandomToSpawn.Count);
		DefaultTile spawnedTile = null;
		if (effectCandidate.effectsRandomToSpawn[n] != null){
			
			Match3BoardRenderer renderer = Match3BoardGameLogic.Instance.CurrentBoardData.BoardRenderer;
			// Only the prefab's TileType is used; the new tile is spawned with no color at the
			// cleared position.
			DefaultTile newTile = effectCandidate.effectsRandomToSpawn[n].GetComponent<DefaultTile>();

			spawnedTile = renderer.SpawnSpecificTileAt(element.BoardPosition, newTile.TileType, Pelmelio.Core.Types.TileColorType.None, null, false);
		}
		return spawnedTile;
	}

	public override void GetAffectedElements()
	{
		// Any color already set is replaced by the predominant color, so SetDestroyColor has no
		// effect on the scan.
		destroyColor = Match3BoardGameLogic.Instance.CurrentBoardData.ProbabilisticBoardController.GetPredominantColorInBoard(false);
		Match3BoardGameLogic.Instance.CurrentBoardData.ApplyCancellableActionToAll(boardPiece =>
		{
			var neigboutTiles = boardPiece.Tile;
			// Unlike the base scan, this matches only Default-type tiles and does not check
			// IsDestructible.
			if (neigboutTiles != null &&
				neigboutTiles != this &&
				neigboutTiles.TileColor == destroyColor &&
				neigboutTiles.TileType == Pelmelio.Core.Types.TileType.Default)
			{
				if (neigboutTiles.movement == null || !neigboutTiles.movement.IsMoving)
				{
					AffectedElements.Add(boardPiece);
				}
			}

			return true;
		}, true);
	}
}
