/*
 * Copies a tile's type and colour into short-keyed JSON fields and back. The id is the tile
 * prefab's id in the parent board's tile set. When the tile has no BoardData above it, the id
 * falls back to the base rule. The editor sees a single integer property, health, and setting
 * properties writes back only that value.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Serialization
{
	[CustomSerializer(typeof(DefaultTile))]
	public class DefaultTileSO : BoardElementSO
	{
		[JsonProperty("t")] public TileType      type;
		[JsonProperty("c")] public TileColorType color;
		
		public DefaultTileSO() : base() { }

		public DefaultTileSO(object objectToCompare) : base(objectToCompare) { }
		
		public DefaultTileSO(BaseSet dataSet) : base(dataSet) { }

		public override void Serialize(object obj)
		{
			base.Serialize(obj);
			DefaultTile originalObject = obj as DefaultTile;

			type  = originalObject.TileType;
			color = originalObject.TileColor;
		}

		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);
			DefaultTile originalObject = obj as DefaultTile;

			originalObject.TileType  = type;
			originalObject.TileColor = color;
		}

		protected override string SerializeId(object obj)
		{
			string idObject = null;
			
			// The object is read as a Match3BoardElement, so this id rule works for any such
			// element, not just DefaultTile.
			Match3BoardElement originalObject = obj as Match3BoardElement;
			BoardData boardData = originalObject.GetComponentInParent(typeof(BoardData)) as BoardData;
			
			if (boardData != null)
			{
				idObject = boardData.TileSet.GetPrefabId(originalObject.gameObject);
			}
			else
			{
				idObject = base.SerializeId(obj);
			}

			return idObject;
		}
		
		public override List<PropertyData> GetEditorProperties()
		{	
			return new List<PropertyData>
			{
				new PropertyData {
					Group       = PropertyData.GROUP_CORE,
					Name        = ReflectionUtils.GetMemberName(this, x => x.health),
					RawValue    = health,
					ValueType   = PropertyData.PropertyType.INTEGER,
					UseRange    = false,
					MinRawValue = null,
					MaxRawValue = null,
					CanBeDeleted = false,
					IsHidden = false
				}
			};
		}

		public override void SetFromEditorProperties(List<PropertyData> properties)
		{
			PropertyData property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.health));
			// The cast unboxes, so RawValue must hold a boxed int; a value boxed as another
			// numeric type, such as long, throws InvalidCastException.
			health = (int)property.RawValue;
		}
	}
}
