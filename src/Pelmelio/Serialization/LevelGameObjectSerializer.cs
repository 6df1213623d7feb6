/*
 * Moves levels between JSON text and scene objects by way of serializable records. Reading parses
 * a LevelDataSO or BoardDataSO with the shared Settings, then lets the record fill a new LevelData
 * or a board taken from a template. Writing first turns LevelData into a LevelDataSO. Beside these
 * sit the helpers the records use: placing set prefabs under a parent, converting piece lists to
 * row/column pairs and to editor properties, and turning loose param dictionaries into editor
 * properties and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using UnityEngine;

namespace Pelmelio.Serialization
{
	/// <summary>A board cell named by its row and column (a controller's list of pieces in the level JSON).</summary>
	[Serializable]
	public class BoardCoordRef
	{
		/// <summary>
		/// Written as "r" and "c", so these field names can change without changing the level JSON.
		/// </summary>
		[JsonProperty("r")] public int row;
		[JsonProperty("c")] public int col;
	}

	/// <summary>
	/// The level JSON and the level's GameObjects, both ways, through the *SO records. A level is
	/// a LevelDataSO; its boards are BoardDataSO records, each built on a board template
	/// (Resources GM3Framework/Configuration/BoardTemplates/&lt;ti&gt;, or DefaultBoardTemplate) that
	/// carries BoardData, Match3BoardRenderer, BoardDataProvider and PowerUpProvider. A record
	/// whose runtime type is a subclass of the field's type is named by "$type".
	/// </summary>
	public static class LevelGameObjectSerializer
	{
		public const string GROUP_EXTRA = "Extra";

		/// <summary>
		/// With Auto, "$type" is written only when a value's runtime type differs from its declared
		/// type, and reading needs these same settings to honour it. Null members are left out, and
		/// engine types go through UnityEngineJsonConverter.
		/// </summary>
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.Auto,
			NullValueHandling = NullValueHandling.Ignore,
			Converters = { new UnityEngineJsonConverter() }
		};

		#region Level JSON

		public static string SerializeLevelDataToStringText(LevelData levelData)
		{
			// The LevelData is first read into a LevelDataSO by Serializer; only that record
			// becomes indented JSON.
			LevelDataSO levelDataSO = Serializer.Serialize<LevelDataSO>(levelData);
			return JsonConvert.SerializeObject(levelDataSO, Formatting.Indented, Settings);
		}

		public static GameObject DeserializeLevelDataToGameObjectFromStringText(string text)
		{
			return DeserializeLevelDataToGameObject(JsonConvert.DeserializeObject<LevelDataSO>(text, Settings));
		}

		public static GameObject DeserializeLevelDataToGameObject(LevelDataSO levelDataSO)
		{
			GameObject level = new GameObject("Level");
			levelDataSO.Deserialize(level.AddComponent<LevelData>());
			return level;
		}

		/// <summary>A level's "bs" is its list of boards; a lone board's "bs" is its setup object.</summary>
		public static GameObject DeserializeLevelDataOrBoardDataToGameObjectFromStringText(string text)
		{
			JObject json = JObject.Parse(text);
			// The text is parsed once just to test "bs". An array means a whole level, which is
			// then parsed again from the text; any other value, or no "bs" at all, reads the text
			// as one board.
			if (json["bs"] is JArray)
				return DeserializeLevelDataToGameObjectFromStringText(text);
			return DeserializeBoardDataToGameObject(JsonConvert.DeserializeObject<BoardDataSO>(text, Settings));
		}

		public static GameObject DeserializeLevelDataOrBoardDataToGameObjectFromPath(string path)
		{
			return DeserializeLevelDataOrBoardDataToGameObjectFromStringText(File.ReadAllText(path));
		}

		public static GameObject DeserializeBoardDataToGameObject(BoardDataSO boardDataSO)
		{
			BoardData board = CreateBoardFromTemplate(boardDataSO.boardTemplateId);
			boardDataSO.Deserialize(board);
			return board.gameObject;
		}

		/// <summary>A level read only for what it asks of the player: each board's goal, lose condition and tile odds.</summary>
		public static GameObject DeserializeLevelDataInfoToGameObjectFromStringText(string text)
		{
			LevelDataInfoSO levelDataInfoSO = JsonConvert.DeserializeObject<LevelDataInfoSO>(text, Settings);
			GameObject level = new GameObject("Level");
			levelDataInfoSO.Deserialize(level.AddComponent<LevelData>());
			return level;
		}

		public static GameObject DeserializeBoardDataInfoToGameObject(BoardDataInfoSO boardDataInfoSO)
		{
			BoardData board = CreateBoardFromTemplate(boardDataInfoSO.boardTemplateId);
			boardDataInfoSO.Deserialize(board);
			return board.gameObject;
		}

		/// <summary>Without a template the board gets the components a board needs, with no sets.</summary>
		private static BoardData CreateBoardFromTemplate(string templateId)
		{
			// A null or empty id asks for the default template; when no template comes back, a
			// bare board is built with BoardData and three companion components.
			BoardData board = string.IsNullOrEmpty(templateId) ? DataController.GetDefaultBoardTemplate() : DataController.GetBoardTemplate(templateId);
			if (board == null)
			{
				board = new GameObject("Board").AddComponent<BoardData>();
				board.gameObject.AddComponent<Match3BoardRenderer>();
				board.gameObject.AddComponent<BoardDataProvider>();
				board.gameObject.AddComponent<Pelmelio.Core.PowerUps.PowerUpProvider>();
			}
			// Drops any "(Clone)" suffix, which instantiated copies carry in Unity, so the board
			// keeps the template's plain name.
			board.name = board.name.Replace("(Clone)", string.Empty);
			return board;
		}

		#endregion

		#region Set items

		/// <summary>The set's prefab with this id, under parent, then filled from the record.</summary>
		public static T DeserializeSetItemById<T>(BaseSet set, ISerializableObject serializableObject, string id, Transform parent) where T : MonoBehaviour
		{
			T item = InstantiateItemById<T>(set, id, parent);
			if (item != null)
				serializableObject.Deserialize(item);
			return item;
		}

		public static T DeserializeSetItem<T>(BaseSet set, ISerializableObject serializableObject, string name, Transform parent) where T : MonoBehaviour
		{
			T item = set.InstantiatePrefab<T>(name);
			if (item != null)
			{
				// With worldPositionStays false, the prefab keeps its local position, rotation and
				// scale under the new parent.
				item.transform.SetParent(parent, false);
				serializableObject.Deserialize(item);
			}
			return item;
		}

		public static T InstantiateItemById<T>(BaseSet set, string id, Transform parent) where T : MonoBehaviour
		{
			// With no set nothing is made, so DeserializeSetItemById then applies no record and
			// returns null.
			if (set == null)
				return null;
			T item = set.InstantiatePrefabById<T>(id);
			if (item != null)
				item.transform.SetParent(parent, false);
			return item;
		}

		#endregion

		#region Board coordinates

		public static List<BoardCoordRef> ConvertBoardPieceListToBoardCoordRefList(List<Match3BoardPiece> boardPieces)
		{
			// Null in gives null out; null pieces are skipped, so the result can be shorter than
			// the input.
			if (boardPieces == null)
				return null;
			List<BoardCoordRef> refs = new List<BoardCoordRef>();
			foreach (Match3BoardPiece piece in boardPieces)
			{
				if (piece == null)
					continue;
				BoardCoord coord = piece.BoardCoord;
				refs.Add(new BoardCoordRef { row = coord.row, col = coord.col });
			}
			return refs;
		}

		public static List<Match3BoardPiece> ConvertBoardCoordRefListToBoardPieceList(List<BoardCoordRef> refs, BoardData boardData)
		{
			// Unlike the reverse conversion, a null list or board gives an empty list. Coordinates
			// whose lookup gives null are dropped: refs (0,0) and (3,4) on a board with no piece
			// at (3,4) give one piece.
			List<Match3BoardPiece> pieces = new List<Match3BoardPiece>();
			if (refs == null || boardData == null)
				return pieces;
			foreach (BoardCoordRef coordRef in refs)
			{
				Match3BoardPiece piece = boardData[coordRef.row, coordRef.col];
				if (piece != null)
					pieces.Add(piece);
			}
			return pieces;
		}

		public static PropertyData ConvertBoardCoordRefListToPropertyData(List<BoardCoordRef> refs, string name)
		{
			List<PropertiesData> items = new List<PropertiesData>();
			if (refs != null)
			{
				foreach (BoardCoordRef coordRef in refs)
					items.Add(CoordProperties(coordRef.row, coordRef.col));
			}
			// Each pair becomes a PropertiesData holding INTEGER "row" and "col" properties; the
			// list's DefaultListValue is a (0,0) pair.
			return new PropertyData
			{
				Group = PropertyData.GROUP_CORE,
				Name = name,
				RawValue = items,
				ValueType = PropertyData.PropertyType.LIST,
				DefaultListValue = CoordProperties(0, 0)
			};
		}

		public static List<BoardCoordRef> ConvertPropertyDataToBoardCoordRefList(PropertyData property)
		{
			List<BoardCoordRef> refs = new List<BoardCoordRef>();
			// A missing property, or a RawValue that is not a List of PropertiesData, gives an
			// empty list. Each item must hold both "row" and "col", because their RawValue is read
			// directly.
			List<PropertiesData> items = property != null ? property.RawValue as List<PropertiesData> : null;
			if (items == null)
				return refs;
			foreach (PropertiesData item in items)
			{
				refs.Add(new BoardCoordRef
				{
					row = Convert.ToInt32(GetPropertyByName(item.properties, "row").RawValue),
					col = Convert.ToInt32(GetPropertyByName(item.properties, "col").RawValue)
				});
			}
			return refs;
		}

		private static PropertiesData CoordProperties(int row, int col)
		{
			return new PropertiesData
			{
				properties = new List<PropertyData>
				{
					new PropertyData { Group = PropertyData.GROUP_CORE, Name = "row", RawValue = row, ValueType = PropertyData.PropertyType.INTEGER },
					new PropertyData { Group = PropertyData.GROUP_CORE, Name = "col", RawValue = col, ValueType = PropertyData.PropertyType.INTEGER }
				}
			};
		}

		#endregion

		#region Editor properties

		public static PropertyData GetPropertyByName(List<PropertyData> properties, string name)
		{
			// The first property with that name wins; a null list gives null.
			return properties != null ? properties.Find(p => p.Name == name) : null;
		}

		/// <summary>Extra params (as JSON gives them, enums sanitized) as editor properties of the "Extra" group.</summary>
		public static List<PropertyData> GetPropertiesFromDictionaryOfParams(Dictionary<string, object> dictionaryOfParams)
		{
			List<PropertyData> properties = new List<PropertyData>();
			if (dictionaryOfParams == null)
				return properties;
			foreach (KeyValuePair<string, object> param in dictionaryOfParams)
				properties.Add(GetPropertyFromValue(param.Key, param.Value));
			return properties;
		}

		private static PropertyData GetPropertyFromValue(string name, object value)
		{
			// Each param becomes a deletable property of the Extra group, typed by its runtime
			// value in this order. Numbers are narrowed: a long 5 becomes int 5 and a double 0.5
			// becomes float 0.5f. Nested dictionaries recurse, and unknown values keep their raw
			// value with type NONE.
			PropertyData property = new PropertyData { Group = GROUP_EXTRA, Name = name, RawValue = value, CanBeDeleted = true };
			if (value is bool)
				property.ValueType = PropertyData.PropertyType.BOOL;
			else if (value is long || value is int)
			{
				property.ValueType = PropertyData.PropertyType.INTEGER;
				property.RawValue = Convert.ToInt32(value);
			}
			else if (value is double || value is float)
			{
				property.ValueType = PropertyData.PropertyType.FLOAT;
				property.RawValue = Convert.ToSingle(value);
			}
			else if (value is string)
				property.ValueType = PropertyData.PropertyType.STRING;
			else if (value is Enum)
			{
				property.ValueType = PropertyData.PropertyType.ENUM;
				property.EnumTypeName = value.GetType().FullName;
			}
			else if (value is Dictionary<string, object> dictionary)
			{
				property.ValueType = PropertyData.PropertyType.PROPERTIES;
				property.RawValue = new PropertiesData { properties = GetPropertiesFromDictionaryOfParams(dictionary) };
			}
			else if (value is List<object> list)
			{
				property.ValueType = PropertyData.PropertyType.LIST;
				List<object> items = new List<object>();
				// Only dictionary items are wrapped as PropertiesData; any other item is kept as
				// it is.
				foreach (object item in list)
					items.Add(item is Dictionary<string, object> itemDictionary ? new PropertiesData { properties = GetPropertiesFromDictionaryOfParams(itemDictionary) } : item);
				property.RawValue = items;
			}
			else
				property.ValueType = PropertyData.PropertyType.NONE;
			return property;
		}

		/// <summary>
		/// The inverse: property values as JSON would give them (whole numbers as long, decimals as
		/// double); enums stay enum values with keepEnums, else they become their numbers.
		/// </summary>
		public static Dictionary<string, object> GetDictionaryOfParamsFromProperties(List<PropertyData> properties, bool keepEnums)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			if (properties == null)
				return dictionary;
			// Written by indexer, so a later property with a repeated name replaces the earlier
			// one.
			foreach (PropertyData property in properties)
				dictionary[property.Name] = GetValueFromProperty(property.ValueType, property.RawValue, keepEnums);
			return dictionary;
		}

		private static object GetValueFromProperty(PropertyData.PropertyType type, object value, bool keepEnums)
		{
			switch (type)
			{
				case PropertyData.PropertyType.INTEGER:
					// Numbers widen back to the types JSON gives: an int 5 becomes long 5 and a
					// float 0.5f becomes double 0.5, matching what GetPropertyFromValue narrowed.
					return Convert.ToInt64(value);
				case PropertyData.PropertyType.FLOAT:
					return Convert.ToDouble(value);
				case PropertyData.PropertyType.ENUM:
					// Without keepEnums an enum value becomes its number, so TileType.SPECIAL_BOMB
					// gives 3. Null is kept as null rather than passed to Convert, which would
					// turn it into 0.
					return keepEnums || value == null ? value : (object)Convert.ToInt64(value);
				case PropertyData.PropertyType.PROPERTIES:
					// A RawValue that is not PropertiesData gives null properties, and so an empty
					// dictionary.
					return GetDictionaryOfParamsFromProperties((value as PropertiesData)?.properties, keepEnums);
				case PropertyData.PropertyType.LIST:
					List<object> list = new List<object>();
					if (value is System.Collections.IEnumerable items)
					{
						foreach (object item in items)
							list.Add(item is PropertiesData data ? GetDictionaryOfParamsFromProperties(data.properties, keepEnums) : item);
					}
					return list;
				default:
					// BOOL, STRING and NONE values pass through unchanged.
					return value;
			}
		}

		#endregion
	}
}
