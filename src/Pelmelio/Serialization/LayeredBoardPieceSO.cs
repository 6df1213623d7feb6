/*
 * Saves and restores a layered board piece's layer-destruction flags on top of the base
 * board-piece data. Serialize and Deserialize copy the destroy, detach and nearby-match flags
 * between the component and this object. The editor property list holds four flags under the
 * "Layered" group. GetBaseEditorProperties appends them after the base entries, and
 * SetBasePropertiesFromEditorProperties reads them back by member name in the same order and
 * appends them to the base result.
 */
using Pelmelio.Core.BoardElement;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	[CustomSerializer(typeof(LayeredBoardPiece))]
	public class LayeredBoardPieceSO : BoardPieceSO
	{
		/// <summary>
		/// Group label that places these four flags together in the editor property list.
		/// </summary>
		public const string GROUP_LAYERED = "Layered";

		/// <summary>
		/// Each flag is written to JSON under the short key beside it, so renaming a field does not
		/// change the saved key.
		/// </summary>
		[JsonProperty("ondest")] public bool  destroyLayerOnDestroyTile;
		[JsonProperty("onr")]    public bool  destroyLayerOnRemoveTile;
		[JsonProperty("ondet")]  public bool  destroyLayerOnDetachTile;
		[JsonProperty("onnm")]   public bool  destroyLayerOnNearbyMatch;
		
		public LayeredBoardPieceSO() : base() { }

		public LayeredBoardPieceSO(object objectToCompare) : base(objectToCompare) { }
		
		public LayeredBoardPieceSO(Core.Data.BaseSet dataSet) : base(dataSet) { }

		/// <summary>
		/// The base fields are written first, then the live component's flags are copied into this
		/// object; Deserialize mirrors this order.
		/// </summary>
		public override void Serialize(object obj)
		{
			base.Serialize(obj);
			LayeredBoardPiece originalObject = obj as LayeredBoardPiece;

			destroyLayerOnDestroyTile  = originalObject.DestroyLayerOnDestroyTile;
			destroyLayerOnDetachTile   = originalObject.DestroyLayerOnDetachTile;
			destroyLayerOnNearbyMatch  = originalObject.DestroyLayerOnNearbyMatch;
		}

		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);
			LayeredBoardPiece originalObject = obj as LayeredBoardPiece;

			originalObject.DestroyLayerOnDestroyTile  = destroyLayerOnDestroyTile;
			originalObject.DestroyLayerOnDetachTile   = destroyLayerOnDetachTile;
			originalObject.DestroyLayerOnNearbyMatch  = destroyLayerOnNearbyMatch;
		}
		
		/// <summary>
		/// Returns the base list with four BOOL entries appended, none ranged, deletable or hidden.
		/// Names come from the field names, so this list and SetBasePropertiesFromEditorProperties
		/// agree on keys.
		/// </summary>
		protected override List<PropertyData> GetBaseEditorProperties()
		{
			List<PropertyData> baseProperties = base.GetBaseEditorProperties();

			// RawValue holds the boxed current field value, which the setter later unboxes with a
			// bool cast.
			baseProperties.Add(new PropertyData {
                Group       = GROUP_LAYERED,
                Name        = ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnDestroyTile),
                RawValue    = destroyLayerOnDestroyTile,
                ValueType   = PropertyData.PropertyType.BOOL,
                UseRange    = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
			});

			baseProperties.Add(new PropertyData {
                Group       = GROUP_LAYERED,
                Name        = ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnRemoveTile),
                RawValue    = destroyLayerOnRemoveTile,
                ValueType   = PropertyData.PropertyType.BOOL,
                UseRange    = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
			});

			baseProperties.Add(new PropertyData {
                Group       = GROUP_LAYERED,
                Name        = ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnDetachTile),
                RawValue    = destroyLayerOnDetachTile,
                ValueType   = PropertyData.PropertyType.BOOL,
                UseRange    = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
			});

			baseProperties.Add(new PropertyData {
                Group       = GROUP_LAYERED,
                Name        = ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnNearbyMatch),
                RawValue    = destroyLayerOnNearbyMatch,
                ValueType   = PropertyData.PropertyType.BOOL,
                UseRange    = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
			});

			return baseProperties;
		}

		/// <summary>
		/// Each flag is looked up by member name in the incoming list, assigned from its RawValue
		/// and appended to the list the base call returned. Callers therefore get back every
		/// property this class and its bases consumed.
		/// </summary>
		protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
		{
			List<PropertyData> baseProperties = base.SetBasePropertiesFromEditorProperties(properties);
			
			PropertyData property;
			
			property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnDestroyTile));
			// Unboxing needs a boxed bool, so a null RawValue or any other boxed type throws. If
			// the lookup returns null, reading RawValue throws NullReferenceException.
			destroyLayerOnDestroyTile = (bool)property.RawValue;
			baseProperties.Add(property);

			property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnRemoveTile));
			destroyLayerOnRemoveTile = (bool)property.RawValue;
			baseProperties.Add(property);

			property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnDetachTile));
			destroyLayerOnDetachTile = (bool)property.RawValue;
			baseProperties.Add(property);

			property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.destroyLayerOnNearbyMatch));
			destroyLayerOnNearbyMatch = (bool)property.RawValue;
			baseProperties.Add(property);

			return baseProperties;
		}

	}
}
