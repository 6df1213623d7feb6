/*
 * When a box tile is destroyed, a new tile made by its spawn rule is attached to the same board
 * piece.
 */
using System;
using UnityEngine;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.BoardElement
{
	public class BoxTile : DefaultTile 
	{
		public TileSpawnRule spawnRule;

		protected override void ElementDestroy (bool useEffect, Action onFinishDestroy = null)
		{
			base.ElementDestroy (useEffect, onFinishDestroy);
			SpawnNewTile ();
		}

		protected virtual void SpawnNewTile()
		{
			// Nothing spawns when the tile has no board piece or the rule has no entries.
			if (BoardPiece != null && spawnRule != null && spawnRule.ruleEntries != null && spawnRule.ruleEntries.Count > 0) 
			{
				DefaultTile tileInstance = spawnRule.SpawnNewTile (false);
				Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer.AttachTileToBoardAt (BoardPiece, tileInstance, false, false, true, false );
			}
		}
	}
}
