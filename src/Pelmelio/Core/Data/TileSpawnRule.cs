using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{
	/// <summary>
	/// One tile kind a level offers: the prefab, its spawn weight and its caps (-1: no cap).
	/// A value type: callers edit a copy and write it back.
	/// </summary>
	[Serializable]
	public struct LevelTilesData
	{
		public DefaultTile tile;
		public float probability;
		public int numMaxInBoard;
		public int numMaxTotal;
	}

	/// <summary>
	/// What a spawn makes: a fixed type and/or colour, or random ones drawn with the board's
	/// probabilities. Entries sharing an initialGroup get one colour; excluyentGroups bar the
	/// colours of those groups.
	/// </summary>
	[Serializable]
	public class RuleEntry
	{
		public TileType RuleTileType = TileType.NORMAL;
		public TileColorType RuleTileColor = TileColorType.None;
		public bool randomType = true;
		public bool randomColor = true;
		public int health = -1;
		public float minDelayForceSpawnRules;
		public int initialGroup = -1;
		public int[] excluyentGroups = new int[0];
		public AbstractWinCondition winCondition;
		public PropertiesData propertiesData;

		public RuleEntry()
		{
		}

		public RuleEntry(TileType tileType, TileColorType tileColor)
		{
			RuleTileType = tileType;
			RuleTileColor = tileColor;
		}

		/// <summary>
		/// A new tile instance for this entry, or null when the board offers none.
		/// useInitialGroup makes the entry's group share one colour; useExcluyentGroups leaves out
		/// the colours of the excluded groups; applyProperties sets the entry's properties on the tile.
		/// </summary>
		public DefaultTile GetRandomTile(bool useInitialGroup, bool useExcluyentGroups, bool applyProperties, List<TileColorType> excluyentColors = null)
		{
			BoardData board = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;
			BoardDataProvider provider = board.Provider;
			ProbabilisticBoardController probabilistic = board.ProbabilisticBoardController;

			TileColorType color = RuleTileColor;
			bool isRandomColor = randomColor;
			if (useInitialGroup && isRandomColor && initialGroup >= 0 && provider.tileGroups.ContainsKey(initialGroup))
			{
				color = provider.tileGroups[initialGroup];
				isRandomColor = false;
			}

			List<TileColorType> excluded = excluyentColors;
			if (useExcluyentGroups)
			{
				List<TileColorType> groupColors = provider.GetColorsForGroups(excluyentGroups);
				if (groupColors != null && groupColors.Count > 0)
				{
					excluded = excluded != null ? new List<TileColorType>(excluded) : new List<TileColorType>();
					excluded.AddRange(groupColors);
				}
			}

			int index;
			if (randomType && isRandomColor)
				index = probabilistic.GetRandomTilePrefab(excluded);
			else if (isRandomColor)
				index = probabilistic.GetRandomTileColorForType(RuleTileType, excluded);
			else if (randomType)
				index = probabilistic.GetRandomTileTypeForColor(color, excluded);
			else
				index = provider.GetIndexForTile(RuleTileType, color);

			// With every colour excluded the draw fails; the exclusions are dropped then.
			if (index < 0 && isRandomColor && excluded != null)
				index = randomType ? probabilistic.GetRandomTilePrefab(null) : probabilistic.GetRandomTileColorForType(RuleTileType, null);
			if (index < 0 || index >= provider.tilesData.Count)
				return null;

			DefaultTile tile = UnityEngine.Object.Instantiate(provider.tilesData[index].tile);
			tile.name = provider.tilesData[index].tile.name;
			tile.typeID = index;
			if (health > 0)
				tile.Health = health;
			if (useInitialGroup && initialGroup >= 0 && !provider.tileGroups.ContainsKey(initialGroup))
				provider.tileGroups[initialGroup] = tile.TileColor;
			if (applyProperties && propertiesData != null && propertiesData.properties != null && propertiesData.properties.Count > 0)
				RuleEntryPropertiesProvider.SetProperties(tile, propertiesData.properties);
			return tile;
		}
	}

	/// <summary>
	/// A list of entries a spawner (or a piece's initial fill) draws from. A rule runs
	/// numberOfExecutions times (-1: without end); then the spawner goes on to the next rule when
	/// continueWithNextSpawnRule is set, and a rule put in a list for a while (ownerList) leaves it.
	/// </summary>
	[Serializable]
	public class TileSpawnRule
	{
		public bool isTileIgnoredByAntiMatchSystems;
		public bool spawnSameTypeAsPrevious;
		public int numberOfExecutions = -1;
		public bool continueWithNextSpawnRule = true;
		public List<RuleEntry> ruleEntries = new List<RuleEntry>() { new RuleEntry() };
		[NonSerialized]
		public List<TileSpawnRule> ownerList;
		[NonSerialized]
		public int executions;

		public bool IsExhausted => numberOfExecutions >= 0 && executions >= numberOfExecutions;

		/// <summary>
		/// Makes a tile from one of the entries (picked at random when there are several).
		/// An initial spawn keeps the entries' colour groups; with spawnSameTypeAsPrevious a
		/// random-type entry repeats the previous tile's type.
		/// </summary>
		public DefaultTile SpawnNewTile(bool isInitialSpawn, List<TileColorType> excluyentColors = null, DefaultTile previousTile = null)
		{
			if (ruleEntries == null || ruleEntries.Count == 0)
				return null;

			RuleEntry entry = ruleEntries[UnityEngine.Random.Range(0, ruleEntries.Count)];
			if (spawnSameTypeAsPrevious && previousTile != null && entry.randomType)
			{
				entry = new RuleEntry(previousTile.TileType, entry.RuleTileColor)
				{
					randomType = false,
					randomColor = entry.randomColor,
					health = entry.health,
					initialGroup = entry.initialGroup,
					excluyentGroups = entry.excluyentGroups,
					propertiesData = entry.propertiesData
				};
			}
			executions++;
			return entry.GetRandomTile(isInitialSpawn, true, true, excluyentColors);
		}
	}
}
