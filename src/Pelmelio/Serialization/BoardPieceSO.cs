/*
 * Converts a match-3 board piece to and from compact JSON, and the editor works on its flags
 * through generic property lists. Serialize reads a Match3BoardPiece: its coordinates, flags,
 * initial spawn rule, child tiles and optional TileSpawnerBehaviour. It fills the short-keyed DTO
 * classes below. Deserialize reverses this onto an existing piece, looking up win conditions by
 * GameObject name under the parent BoardData. GetBaseEditorProperties and
 * SetBasePropertiesFromEditorProperties expose the same five bool flags under matching names, so
 * the two must be changed together.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Intefaces;
using Pelmelio.Core.Managers;
using Pelmelio.Core.Services;
using Pelmelio.Core.Types;
using Pelmelio.Core;
using Pelmelio.LevelEditor.Managers;
using Pelmelio.Events;
using Pelmelio.Managers;
using Pelmelio.Menu.Managers;
using Pelmelio.Menu.Services;
using Pelmelio.Services;
using Pelmelio.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pelmelio.Serialization
{
	/// <summary>
	/// Stored form of one TileSpawnRule. The JSON keys are deliberately short, so renaming a key
	/// makes previously saved levels lose that value. Newtonsoft keeps the initializer values (-1
	/// and true) when a key is missing from the input.
	/// </summary>
	[Serializable]
	public class TileSpawnRuleInfo
	{
		[JsonProperty("iams")]
		public bool isTileIgnoredByAntiMatchSystems;
		[JsonProperty("ssap")]
		public bool spawnSameTypeAsPrevious;
		[JsonProperty("noe")]
		public int numberOfExecutions = -1;
		[JsonProperty("cnsr")]
		public bool continueWithNextSpawnRule = true;
		[JsonProperty("re")]
		public List<RuleEntryInfo> ruleEntries;
	}

	/// <summary>
	/// Stored form of one RuleEntry. The win condition is kept as a GameObject name rather than a
	/// reference, and tile holds a nested serialized snapshot of a tile.
	/// </summary>
	[Serializable]
	public class RuleEntryInfo
	{
		[JsonProperty("t")]
		public TileType spawnType;
		[JsonProperty("c")]
		public TileColorType spawnColor;
		[JsonProperty("rt")]
		public bool randomType = true;
		[JsonProperty("rc")]
		public bool randomColor = true;
		[JsonProperty("h")]
		public int health = -1;
		[JsonProperty("g")]
		public int initialGroup = -1;
		[JsonProperty("mdfsr")]
		public float minDelayForceSpawnRules;
		[JsonProperty("exg")]
		public int[] excluyentGroups;
		[JsonProperty("wc")]
		public string winCondition;
		[JsonProperty("tl")]
		public DefaultTileSO tile;
		[JsonProperty("pr")]
		public PropertiesDataSO propertiesData;
	}

	/// <summary>
	/// Holds the serialized property list of a rule entry. The converters in BoardPieceSO only
	/// produce it when there is at least one property.
	/// </summary>
	[Serializable]
	public class PropertiesDataSO
	{
		[JsonProperty("p")]
		public List<PropertyDataSO> properties = new List<PropertyDataSO>();
	}

	/// <summary>
	/// Flat copy of one PropertyData whose value is already a string. When enumTypeName is non-null
	/// it carries the enum type for that value.
	/// </summary>
	[Serializable]
	public class PropertyDataSO
	{
		[JsonProperty("n")]
		public string name;
		[JsonProperty("c")]
		public PropertyContext context;
		[JsonProperty("t")]
		public PropertyType propertyType;
		[JsonProperty("v")]
		public string serializedValue;
		[JsonProperty("et")]
		public string enumTypeName;
	}

	/// <summary>
	/// Spawner settings of a piece. Its presence in the data is what marks the piece as a spawner
	/// when it is loaded.
	/// </summary>
	[Serializable]
	public class TileSpawnerInfo
	{
		[JsonProperty("rt")]
		public bool canSpawnRescueTiles;
		[JsonProperty("cp")]
		public bool checkBoardProbability;
		[JsonProperty("sm")]
		public bool scaleMask;

		[JsonProperty("sr")]
		public List<TileSpawnRuleInfo> tileSpawnRules;
		[JsonProperty("pstt")]
		public List<TileType> possibleSpecialTilesTypes;
	}

	/// <summary>
	/// Serializer for Match3BoardPiece, registered through CustomSerializer. Each Serialize and
	/// Deserialize call expects obj to be a Match3BoardPiece.
	/// </summary>
	[Serializable]
	[CustomSerializer(typeof(Match3BoardPiece))]
	public class BoardPieceSO : BoardElementSO
	{
		[JsonProperty("t")]
		public BoardPieceType type;
		[JsonProperty("r")]
		public int row;
		[JsonProperty("c")]
		public int col;
		[JsonProperty("e")]
		public bool isEmpty;
		[JsonProperty("tf")]
		public bool allowTileFalling;
		[JsonProperty("td")]
		public bool allowTileDestroy;
		[JsonProperty("l")]
		public bool autoDetermineLinks;
		[JsonProperty("tce")]
		public bool avoidRaiseTileChangedEvent;
		/// <summary>
		/// Stays null unless Serialize found a TileSpawnerBehaviour. Deserialize uses null versus
		/// non-null to set IsTileSpawner.
		/// </summary>
		[JsonProperty("tsr")]
		public TileSpawnerInfo tileSpawnerInfo;
		/// <summary>
		/// Null when the piece has no initial rule and no child tiles. Otherwise its ruleEntries
		/// may come from the child tiles rather than from the rule itself.
		/// </summary>
		[JsonProperty("isr")]
		public TileSpawnRuleInfo initialTileSpawnRule;

		public BoardPieceSO() : base() { }

		public BoardPieceSO(object objectToCompare) : base(objectToCompare) { }

		public BoardPieceSO(BaseSet dataSet) : base(dataSet) { }

		/// <summary>
		/// Order matters: the base data is written first, then the piece's own fields, then the
		/// initial rule, which is patched with child tiles, and the spawner block last.
		/// </summary>
		public override void Serialize(object obj)
		{
			base.Serialize(obj);

			var boardPiece = obj as Match3BoardPiece;
			type = boardPiece.boardPieceType;

			var boardCoord = boardPiece.BoardCoord;

			row = boardCoord.row;
			col = boardCoord.col;
			isEmpty = boardPiece.IsEmpty;
			allowTileFalling = boardPiece.AllowTileFalling;
			allowTileDestroy = boardPiece.AllowTileDestroy;
			autoDetermineLinks = boardPiece.autoDetermineLinks;
			avoidRaiseTileChangedEvent = boardPiece.AvoidRaiseTileChangedEvent;

			initialTileSpawnRule = SerializeTileSpawnRule(boardPiece.initialTileSpawnRule);

			// When the piece has child tiles, their entries replace any entries
			// SerializeTileSpawnRule copied from the rule. For example, a rule with two random
			// entries and one child tile ends up storing one fixed entry.
			var ruleEntries = GenerateRulesEntriesInfoFromBoardPiece(boardPiece);

			// initialTileSpawnRule is null when the piece has no initial rule, so a default rule
			// is created in that case to hold the child tiles.
			if (ruleEntries != null && ruleEntries.Count > 0)
			{
				if (initialTileSpawnRule == null)
					initialTileSpawnRule = SerializeTileSpawnRule(new TileSpawnRule());
				initialTileSpawnRule.ruleEntries = ruleEntries;
			}

			// A piece flagged as spawner but lacking the behaviour gets no tileSpawnerInfo. It is
			// therefore reloaded as a non-spawner, and only the error log records the mismatch.
			if (boardPiece.IsTileSpawner)
			{
				var spawner = boardPiece.GetComponent<TileSpawnerBehaviour>();

				if (spawner != null)
				{
					tileSpawnerInfo = new TileSpawnerInfo();

					tileSpawnerInfo.possibleSpecialTilesTypes = spawner.possibleSpecialTilesTypes;

					// An empty list is stored as null. On load the null check then leaves whatever
					// list the spawner component already has.
					if (tileSpawnerInfo.possibleSpecialTilesTypes != null && tileSpawnerInfo.possibleSpecialTilesTypes.Count == 0)
						tileSpawnerInfo.possibleSpecialTilesTypes = null;

					tileSpawnerInfo.checkBoardProbability = spawner.checkBoardProbability;
					tileSpawnerInfo.scaleMask = spawner.scaleMask;

					var tileSpawnRules = spawner.tileSpawnRules;

					if (tileSpawnRules != null)
					{
						tileSpawnerInfo.tileSpawnRules = new List<TileSpawnRuleInfo>();

						for (int i = 0; i < tileSpawnRules.Count; i++)
						{
							// Null results are skipped, so a null rule inside the spawner list is
							// dropped instead of stored as a hole.
							var spawnRuleInfo = SerializeTileSpawnRule(tileSpawnRules[i]);

							if (spawnRuleInfo != null)
								tileSpawnerInfo.tileSpawnRules.Add(spawnRuleInfo);
						}
					}
				}
				else
				{
					Debug.LogError("[BoardPieceSO] Wrong spawn configuration. Marked as spawner but hasn't TileSpawnerBehaviour. boardPiece = " + boardPiece.gameObject.name);
				}
			}
		}

		/// <summary>
		/// Restores onto an existing piece; it does not create one. boardData comes from the parent
		/// hierarchy and is needed to resolve win condition names and tile prefabs.
		/// </summary>
		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);

			var boardPiece = obj as Match3BoardPiece;
			boardPiece.boardPieceType = type;
			var boardData = boardPiece.GetComponentInParent<BoardData>();

			boardPiece.IsEmpty = isEmpty;
			boardPiece.AllowTileFalling = allowTileFalling;
			boardPiece.AllowTileDestroy = allowTileDestroy;
			boardPiece.autoDetermineLinks = autoDetermineLinks;
			boardPiece.AvoidRaiseTileChangedEvent = avoidRaiseTileChangedEvent;
			// IsTileSpawner is derived here, not stored, so it follows whether the saved data had
			// a spawner block.
			boardPiece.IsTileSpawner = tileSpawnerInfo != null;

			// DeserializeTileSpawnRule returns a fresh default rule for null input. As a result
			// the piece's initial rule is never left null, even when none was saved.
			boardPiece.initialTileSpawnRule = DeserializeTileSpawnRule(initialTileSpawnRule, boardData);

			if (initialTileSpawnRule != null && boardPiece.initialTileSpawnRule != null)
			{
				// Recirar tiles en rulas si las hay
				GenerateTilesFromRuleEntriesInfoInBoardPiece(initialTileSpawnRule.ruleEntries, boardData, boardPiece);
			}

			if (boardPiece.IsTileSpawner)
			{
				var spawner = boardPiece.GetComponent<TileSpawnerBehaviour>();

				// The behaviour is added on demand, so loading a spawner onto a plain piece prefab
				// still works.
				if (spawner == null)
					spawner = boardPiece.gameObject.AddComponent<TileSpawnerBehaviour>();

				if (tileSpawnerInfo.possibleSpecialTilesTypes != null)
					spawner.possibleSpecialTilesTypes = tileSpawnerInfo.possibleSpecialTilesTypes;

				spawner.checkBoardProbability = tileSpawnerInfo.checkBoardProbability;
				spawner.scaleMask = tileSpawnerInfo.scaleMask;

				var tileSpawnRules = tileSpawnerInfo.tileSpawnRules;

				// Rules are replaced only when the saved list has entries. With a null or empty
				// list the component keeps its current rules.
				if (tileSpawnRules != null && tileSpawnRules.Count > 0)
				{
					spawner.tileSpawnRules = new List<TileSpawnRule>();

					for (int i = 0; i < tileSpawnRules.Count; i++)
					{
						var spawnRule = DeserializeTileSpawnRule(tileSpawnRules[i], boardData);

						if (spawnRule != null)
						{
							spawner.tileSpawnRules.Add(spawnRule);
						}
					}
				}

			}
		}

		/// <summary>
		/// The id is the prefab id of the piece's GameObject within the parent board's
		/// BoardPieceSet. Without a parent BoardData there is no set to ask, so the result is null.
		/// </summary>
		protected override string SerializeId(object obj)
		{
			var boardPiece = obj as Match3BoardElement;
			var boardData = boardPiece.GetComponentInParent<BoardData>();

			if (boardData == null)
			{
				return null;
			}

			return boardData.BoardPieceSet.GetPrefabId(boardPiece.gameObject);
		}

		protected override string SerializeName(object obj)
		{
			var boardPiece = obj as Match3BoardPiece;

			return boardPiece.UnformattedName;
		}

		/// <summary>
		/// Rebuilds the name from the stored row and col, so it relies on those fields already
		/// being filled from the data.
		/// </summary>
		protected override string DeserializeName(object obj)
		{
			var boardPiece = obj as Match3BoardPiece;

			return boardPiece.GetFormattedName(row, col);
		}

		/// <summary>
		/// Searches every AbstractWinCondition under the board and returns the first whose
		/// GameObject name matches exactly, in hierarchy order. If no name matches, the result is
		/// null and the rule entry is left without a win condition.
		/// </summary>
		private AbstractWinCondition GetWinCondition(BoardData boardData, string winCondName)
		{
			var winConditions = boardData.GetComponentsInChildren<AbstractWinCondition>();

			if (winConditions == null || winConditions.Length == 0)
			{
				return null;
			}

			AbstractWinCondition winCondResult = null;

			for (int i = 0; i < winConditions.Length; i++)
			{
				if (winConditions[i].gameObject.name == winCondName)
				{
					winCondResult = winConditions[i];
					break;
				}
			}

			return winCondResult;
		}

		#region SPAWN RULE SERIALIZATION/DESERIALIZATION

		/// <summary>
		/// Copies the rule's scalar settings and then each entry. Null input gives null, which
		/// callers treat as "no rule", and a rule with no entries gets a null ruleEntries list.
		/// </summary>
		private TileSpawnRuleInfo SerializeTileSpawnRule(TileSpawnRule tileSpawnRule)
		{
			if (tileSpawnRule == null)
				return null;

			var spawnRuleInfo = new TileSpawnRuleInfo();

			spawnRuleInfo.isTileIgnoredByAntiMatchSystems = tileSpawnRule.isTileIgnoredByAntiMatchSystems;
			spawnRuleInfo.spawnSameTypeAsPrevious = tileSpawnRule.spawnSameTypeAsPrevious;
			spawnRuleInfo.numberOfExecutions = tileSpawnRule.numberOfExecutions;
			spawnRuleInfo.continueWithNextSpawnRule = tileSpawnRule.continueWithNextSpawnRule;
			var ruleEntries = tileSpawnRule.ruleEntries;

			if (ruleEntries != null && ruleEntries.Count > 0)
			{
				spawnRuleInfo.ruleEntries = new List<RuleEntryInfo>();

				for (int i = 0; i < ruleEntries.Count; i++)
				{
					var rule = ruleEntries[i];
					var ruleEntryInfo = new RuleEntryInfo();
					// The entry is added before its fields are set; this is harmless, because the
					// list holds a reference to the object.
					spawnRuleInfo.ruleEntries.Add(ruleEntryInfo);
					ruleEntryInfo.spawnType = rule.RuleTileType;
					ruleEntryInfo.spawnColor = rule.RuleTileColor;
					ruleEntryInfo.randomType = rule.randomType;
					ruleEntryInfo.randomColor = rule.randomColor;
					ruleEntryInfo.health = rule.health;
					ruleEntryInfo.minDelayForceSpawnRules = rule.minDelayForceSpawnRules;
					ruleEntryInfo.initialGroup = rule.initialGroup;
					ruleEntryInfo.excluyentGroups = rule.excluyentGroups;
					// An empty group array is stored as null. On load that leaves the RuleEntry's
					// own default value instead of assigning an empty array.
					if (ruleEntryInfo.excluyentGroups != null && ruleEntryInfo.excluyentGroups.Length == 0)
						ruleEntryInfo.excluyentGroups = null;
					// Only the GameObject name is stored, which GetWinCondition matches on load.
					// Two win conditions with the same name therefore reload as the first one.
					if (rule.winCondition != null)
					{
						ruleEntryInfo.winCondition = rule.winCondition.gameObject.name;
					}
					// Convert PropertiesData to PropertiesDataSO
					if (rule.propertiesData != null && rule.propertiesData.properties != null && rule.propertiesData.properties.Count > 0)
					{
						ruleEntryInfo.propertiesData = ConvertPropertiesDataToPropertiesDataSO(rule.propertiesData);
					}
					else
					{
						ruleEntryInfo.propertiesData = null;
					}
				}
			}

			return spawnRuleInfo;
		}

		/// <summary>
		/// Gives null for a missing or empty list, so an entry with zero properties stores no
		/// properties block at all.
		/// </summary>
		private PropertiesDataSO ConvertPropertiesDataToPropertiesDataSO(Pelmelio.Core.Data.PropertiesData propertiesData)
		{
			if (propertiesData == null || propertiesData.properties == null || propertiesData.properties.Count == 0)
			{
				return null;
			}

			var propertiesDataSO = new PropertiesDataSO();

			// Convert each PropertyData to PropertyDataSO
			var propertyData = propertiesData.properties.Select(prop => ConvertPropertyDataToPropertyDataSO(prop));
			propertiesDataSO.properties = propertyData.ToList();

			return propertiesDataSO;
		}

		/// <summary>
		/// Empty strings are normalized to null for both the value and the enum type name. An empty
		/// value therefore reloads as null.
		/// </summary>
		private PropertyDataSO ConvertPropertyDataToPropertyDataSO(Pelmelio.Core.Data.PropertyData propertyData)
		{
			var propertyDataSO = new PropertyDataSO();

			propertyDataSO.name = propertyData.name;
			propertyDataSO.context = propertyData.context;
			propertyDataSO.propertyType = propertyData.PropertyType;

			// Serialize the value and determine the type
			if (!string.IsNullOrEmpty(propertyData.SerializedValue))
			{
				propertyDataSO.serializedValue = propertyData.SerializedValue;
			}
			else
			{
				propertyDataSO.serializedValue = null;
			}

			if (!string.IsNullOrEmpty(propertyData.EnumTypeName))
			{
				propertyDataSO.enumTypeName = propertyData.EnumTypeName;
			}
			else
			{
				propertyDataSO.enumTypeName = null;
			}

			return propertyDataSO;
		}

		/// <summary>
		/// Always returns a rule, never null, and its ruleEntries is always a list, possibly empty.
		/// </summary>
		private TileSpawnRule DeserializeTileSpawnRule(TileSpawnRuleInfo spawnRuleInfo, BoardData boardData)
		{
			if (spawnRuleInfo == null)
				return new TileSpawnRule();

			var spawnRule = new TileSpawnRule();

			spawnRule.isTileIgnoredByAntiMatchSystems = spawnRuleInfo.isTileIgnoredByAntiMatchSystems;
			spawnRule.spawnSameTypeAsPrevious = spawnRuleInfo.spawnSameTypeAsPrevious;
			spawnRule.numberOfExecutions = spawnRuleInfo.numberOfExecutions;
			spawnRule.continueWithNextSpawnRule = spawnRuleInfo.continueWithNextSpawnRule;
			var ruleEntries = spawnRuleInfo.ruleEntries;

			if (ruleEntries != null && ruleEntries.Count > 0)
			{
				spawnRule.ruleEntries = new List<RuleEntry>();

				for (int i = 0; i < ruleEntries.Count; i++)
				{
					var ruleEntryInfo = ruleEntries[i];
					var rule = new RuleEntry();
					spawnRule.ruleEntries.Add(rule);
					rule.RuleTileType = ruleEntryInfo.spawnType;
					rule.RuleTileColor = ruleEntryInfo.spawnColor;
					rule.randomType = ruleEntryInfo.randomType;
					rule.randomColor = ruleEntryInfo.randomColor;
					rule.health = ruleEntryInfo.health;
					rule.minDelayForceSpawnRules = ruleEntryInfo.minDelayForceSpawnRules;
					rule.initialGroup = ruleEntryInfo.initialGroup;

					// Only assigned when present, since Serialize turned empty arrays into null.
					if (ruleEntryInfo.excluyentGroups != null)
						rule.excluyentGroups = ruleEntryInfo.excluyentGroups;

					// The name is resolved against the current board. If the board no longer has a
					// win condition by that name, the entry gets null.
					if (!string.IsNullOrEmpty(ruleEntryInfo.winCondition))
					{
						rule.winCondition = GetWinCondition(boardData, ruleEntryInfo.winCondition);
					}

					// This check assumes the properties list is non-null whenever the block
					// exists. That holds for data produced by
					// ConvertPropertiesDataToPropertiesDataSO.
					if (ruleEntryInfo.propertiesData != null && ruleEntryInfo.propertiesData.properties.Count > 0)
					{
						rule.propertiesData = ConvertPropertiesDataSOToPropertiesData(ruleEntryInfo.propertiesData);
					}
				}
			}
			else
			{
				spawnRule.ruleEntries = new List<RuleEntry>();
			}
			return spawnRule;
		}

		/// <summary>
		/// Reverse of ConvertPropertiesDataToPropertiesDataSO. An empty or missing list gives null
		/// rather than an empty PropertiesData.
		/// </summary>
		private Pelmelio.Core.Data.PropertiesData ConvertPropertiesDataSOToPropertiesData(PropertiesDataSO propertiesDataSO)
		{
			if (propertiesDataSO == null || propertiesDataSO.properties == null || propertiesDataSO.properties.Count == 0)
			{
				return null;
			}

			var propertiesData = new Pelmelio.Core.Data.PropertiesData();

			// Convert each PropertyDataSO to PropertyData
			var proeprties = propertiesDataSO.properties.Select(prop => ConvertPropertyDataSOToPropertyData(prop));
			propertiesData.properties = proeprties.ToList();

			return propertiesData;
		}

		private Pelmelio.Core.Data.PropertyData ConvertPropertyDataSOToPropertyData(PropertyDataSO propertyDataSO)
		{
			return new Pelmelio.Core.Data.PropertyData
			{
				name = propertyDataSO.name,
				context = propertyDataSO.context,
				PropertyType = propertyDataSO.propertyType,
				EnumTypeName = propertyDataSO.enumTypeName,
				SerializedValue = propertyDataSO.serializedValue
			};
		}

		#endregion

		#region TILE RULE ENTRY SERIALIZATION/DESERIALIZATION

		/// <summary>
		/// Returns an empty list, never null, when the piece has no tiles. Serialize checks the
		/// count before touching the initial rule.
		/// </summary>
		private List<RuleEntryInfo> GenerateRulesEntriesInfoFromBoardPiece(Match3BoardPiece boardPiece)
		{
			var ruleEntriesInfo = new List<RuleEntryInfo>();

			// GetComponentsInChildren also searches the piece's own GameObject. Called without
			// arguments it skips inactive objects, so disabled child tiles are not saved.
			var tiles = boardPiece.GetComponentsInChildren<DefaultTile>();

			if (tiles != null && tiles.Length > 0)
			{
				for (int i = 0; i < tiles.Length; i++)
				{
					var ruleEntry = ConvertTileToRuleEntryInfo(tiles[i]);

					if (ruleEntry != null)
					{
						ruleEntriesInfo.Add(ruleEntry);
					}
				}
			}

			return ruleEntriesInfo;
		}

		/// <summary>
		/// A placed tile becomes a fixed entry: its type and colour are copied and both random
		/// flags are cleared. The full tile state is nested through Serializer.Serialize.
		/// </summary>
		private RuleEntryInfo ConvertTileToRuleEntryInfo(DefaultTile tile)
		{
			return new RuleEntryInfo
			{
				spawnType = tile.TileType,
				spawnColor = tile.TileColor,
				randomType = false,
				randomColor = false,
				tile = Serializer.Serialize<DefaultTileSO>(tile)
			};
		}

		// Solo se usa en Deserialize
		private void GenerateTilesFromRuleEntriesInfoInBoardPiece(List<RuleEntryInfo> ruleEntries, BoardData boardData, Match3BoardPiece boardPiece)
		{
			bool allowInstantiation = !Application.isPlaying;
			allowInstantiation = false;
			if (!allowInstantiation)
				return;

			if (ruleEntries != null && ruleEntries.Count > 0)
			{
				for (int i = 0; i < ruleEntries.Count; i++)
				{
					var tileSO = ruleEntries[i].tile;
					if (tileSO == null)
					{
						continue;
					}

					GenerateTileFromTileSO(tileSO, boardData, boardPiece);
				}
			}
		}

		/// <summary>
		/// Instantiates the tile prefab named in the snapshot from the board's TileSet. It then
		/// parents the tile to the piece at the piece's position and hides the piece gizmo.
		/// </summary>
		private DefaultTile GenerateTileFromTileSO(DefaultTileSO tileSO, BoardData boardData, Match3BoardPiece boardPiece)
		{
			var tile = boardData.TileSet.InstantiatePrefab<DefaultTile>(tileSO.name);

			tile.transform.SetParent(boardPiece.transform);
			tile.transform.position = boardPiece.transform.position;
			boardPiece.showGizmo = false;

			return tile;
		}

		#endregion

		#region PROPERTIES METHODS

		/// <summary>
		/// Adds the five piece flags to the base list as non-deletable, visible bool entries in the
		/// "Core" group. Names come from the member expressions, so renaming a field renames its
		/// property.
		/// </summary>
		protected override List<PropertyData> GetBaseEditorProperties()
		{
			var properties = base.GetBaseEditorProperties();

			properties.Add(new PropertyData()
			{
				Group = "Core",
				Name = ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.isEmpty),
				RawValue = this.isEmpty,
				ValueType = PropertyData.PropertyType.BOOL,
				UseRange = false,
				MinRawValue = null,
				MaxRawValue = null,
				CanBeDeleted = false,
				IsHidden = false
			});

			properties.Add(new PropertyData()
			{
				Group = "Core",
				Name = ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.allowTileFalling),
				RawValue = this.allowTileFalling,
				ValueType = PropertyData.PropertyType.BOOL,
				UseRange = false,
				MinRawValue = null,
				MaxRawValue = null,
				CanBeDeleted = false,
				IsHidden = false
			});

			properties.Add(new PropertyData()
			{
				Group = "Core",
				Name = ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.allowTileDestroy),
				RawValue = this.allowTileDestroy,
				ValueType = PropertyData.PropertyType.BOOL,
				UseRange = false,
				MinRawValue = null,
				MaxRawValue = null,
				CanBeDeleted = false,
				IsHidden = false
			});

			properties.Add(new PropertyData()
			{
				Group = "Core",
				Name = ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.autoDetermineLinks),
				RawValue = this.autoDetermineLinks,
				ValueType = PropertyData.PropertyType.BOOL,
				UseRange = false,
				MinRawValue = null,
				MaxRawValue = null,
				CanBeDeleted = false,
				IsHidden = false
			});

			properties.Add(new PropertyData()
			{
				Group = "Core",
				Name = ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.avoidRaiseTileChangedEvent),
				RawValue = this.avoidRaiseTileChangedEvent,
				ValueType = PropertyData.PropertyType.BOOL,
				UseRange = false,
				MinRawValue = null,
				MaxRawValue = null,
				CanBeDeleted = false,
				IsHidden = false
			});

			return properties;
		}

		/// <summary>
		/// Reads back the same five names produced by GetBaseEditorProperties. Each must be present
		/// and hold a bool, since the cast is unchecked and a wrong type throws
		/// InvalidCastException.
		/// </summary>
		protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
		{
			var applyEditorProperties = base.SetBasePropertiesFromEditorProperties(properties);

			// Each applied property is also appended to the returned list, so the caller receives
			// the base properties plus these five.
			var p = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.isEmpty));
			isEmpty = (bool)p.RawValue;
			applyEditorProperties.Add(p);

			p = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.allowTileFalling));
			allowTileFalling = (bool)p.RawValue;
			applyEditorProperties.Add(p);

			p = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.allowTileDestroy));
			allowTileDestroy = (bool)p.RawValue;
			applyEditorProperties.Add(p);

			p = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.autoDetermineLinks));
			autoDetermineLinks = (bool)p.RawValue;
			applyEditorProperties.Add(p);

			p = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName<BoardPieceSO>(this, x => x.avoidRaiseTileChangedEvent));
			avoidRaiseTileChangedEvent = (bool)p.RawValue;
			applyEditorProperties.Add(p);

			return applyEditorProperties;
		}

		#endregion
	}
}
