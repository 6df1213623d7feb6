using System;
using System.Collections.Generic;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// Sits on a spawner board piece. While enabled and the piece is free, each frame it makes a
	/// tile from its current spawn rule and drops it in from above. Listeners of OnTryingSpawnTile
	/// may force the next tile with SetSpawnRule. Disabling the component (the piece is locked,
	/// or the game stops the spawners) stops the spawns.
	/// </summary>
	public class TileSpawnerBehaviour : MonoBehaviour
	{
		public static event Action<TileSpawnerBehaviour> OnTryingSpawnTile;

		public List<TileSpawnRule> tileSpawnRules = new List<TileSpawnRule>();
		public int currentSpawnRuleIdx;
		public List<TileType> possibleSpecialTilesTypes = new List<TileType>();
		public bool checkBoardProbability = true;
		public bool scaleMask;

		private TileSpawnRule defaultRule = new TileSpawnRule();
		private TileSpawnRule forcedRule;
		private DefaultTile lastSpawnedTile;

		public Match3BoardPiece BoardPiece { get; private set; }

		public void InitComponent()
		{
			BoardPiece = GetComponent<Match3BoardPiece>();
		}

		/// <summary>The next tile comes from this rule, once, instead of the spawner's own rules.</summary>
		public void SetSpawnRule(TileSpawnRule spawnRule)
		{
			forcedRule = spawnRule;
		}

		private void Update()
		{
			if (BoardPiece == null || BoardPiece.Tile != null || BoardPiece.IsEmpty || BoardPiece.IsLocked)
				return;
			Match3BoardGameLogic logic = Singleton<Match3BoardGameLogic>.Instance;
			if (logic.isPaused || logic.CurrentBoardData != BoardPiece.Board)
				return;
			SpawnTile();
		}

		protected virtual void SpawnTile()
		{
			OnTryingSpawnTile?.Invoke(this);

			TileSpawnRule rule = forcedRule != null ? forcedRule : GetCurrentRule();
			DefaultTile tile = rule.SpawnNewTile(false, null, lastSpawnedTile);
			if (forcedRule != null)
				forcedRule = null;
			else
				AdvanceRule(rule);
			if (tile == null)
				return;

			lastSpawnedTile = tile;
			Match3BoardRenderer boardRenderer = BoardPiece.Board.BoardRenderer;
			boardRenderer.IncrementTileCounter(tile.TileType, tile.TileColor);
			boardRenderer.AttachTileToBoardAt(BoardPiece, tile, true, false, true, false);
		}

		private TileSpawnRule GetCurrentRule()
		{
			if (tileSpawnRules == null || tileSpawnRules.Count == 0)
				return defaultRule;
			if (currentSpawnRuleIdx >= tileSpawnRules.Count)
				currentSpawnRuleIdx = 0;
			return tileSpawnRules[currentSpawnRuleIdx];
		}

		/// <summary>A spent rule restarts its count; it leaves its owner list, or hands over to the next rule.</summary>
		private void AdvanceRule(TileSpawnRule rule)
		{
			if (!rule.IsExhausted || rule == defaultRule)
				return;
			rule.executions = 0;
			if (rule.ownerList != null)
				rule.ownerList.Remove(rule);
			else if (rule.continueWithNextSpawnRule && tileSpawnRules.Count > 0)
				currentSpawnRuleIdx = (currentSpawnRuleIdx + 1) % tileSpawnRules.Count;
		}
	}
}
