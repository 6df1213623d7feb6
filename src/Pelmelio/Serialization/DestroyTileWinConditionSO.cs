/*
 * Saves a goal of destroying tiles: the tile type, color and group it targets, the minimum count,
 * and which checks apply. After the base step, Serialize and Deserialize copy these values between
 * this object and a DestroyTileWinCondition. The editor-property methods list every field under a
 * single group and read edited values back by field name. Editor edits change only this object's
 * fields. They reach the component the next time Deserialize is called on it.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
    [Serializable]
    [CustomSerializer(typeof(DestroyTileWinCondition))]
    public class DestroyTileWinConditionSO : AbstractWinConditionSO
    {
        /// <summary>
        /// Every property this class adds uses this group label, which keeps them apart from the
        /// base class's "Core" flags in the editor.
        /// </summary>
        public const string GROUP_DESTROY_TILE = "DestroyTile";

        [JsonProperty("t")]
        public TileType tileType;

        [JsonProperty("c")]
        public TileColorType tileColor;

        /// <summary>
        /// The value is -1 when the object is built without calling Serialize; Serialize replaces
        /// it with the component's TileGroup.
        /// </summary>
        [JsonProperty("tg")]
        public int groupColor = -1;

        /// <summary>
        /// Maps to the component's MinTiles in both directions.
        /// </summary>
        [JsonProperty("min")]
        public int minTiles;

        [JsonProperty("checkC")]
        public bool checkTileColor;

        [JsonProperty("checkT")]
        public bool checkTileType;

        /// <summary>
        /// Saved under the "checkRem" key and editable through the properties below.
        /// </summary>
        [JsonProperty("checkRem")]
        public bool checkRemove;

        public DestroyTileWinConditionSO() { }
        public DestroyTileWinConditionSO(object objectToCompare) : base(objectToCompare) { }

        public override void Serialize(object obj)
        {
            // The base step fills the shared flags and id first. obj must be a
            // DestroyTileWinCondition, otherwise the cast yields null.
            base.Serialize(obj);
            var destroyTilesCondition = obj as DestroyTileWinCondition;
            tileType = destroyTilesCondition.TileType;
            tileColor = destroyTilesCondition.TileColor;
            groupColor = destroyTilesCondition.TileGroup;
            minTiles = destroyTilesCondition.MinTiles;
            checkTileColor = destroyTilesCondition.CheckTileColor;
            checkTileType = destroyTilesCondition.CheckTileType;
        }

        public override void Deserialize(object obj)
        {
            // The base Deserialize also attaches the board's WinConditionsSet before the tile
            // settings are written.
            base.Deserialize(obj);
            var destroyTilesCondition = obj as DestroyTileWinCondition;
            destroyTilesCondition.TileType = tileType;
            destroyTilesCondition.TileColor = tileColor;
            destroyTilesCondition.MinTiles = minTiles;
            destroyTilesCondition.TileGroup = groupColor;
            destroyTilesCondition.CheckTileColor = checkTileColor;
            destroyTilesCondition.CheckTileType = checkTileType;
        }

        #region Editor Properties
        /// <summary>
        /// Adds seven entries after the base ones, in this order: tileType, tileColor, groupColor,
        /// minTiles, checkTileColor, checkTileType, checkRemove.
        /// </summary>
        protected override List<PropertyData> GetBaseEditorProperties()
        {
            List<PropertyData> result = base.GetBaseEditorProperties();

            // The enum is stored boxed in RawValue. SetBasePropertiesFromEditorProperties casts it
            // straight back to TileType, so the editor has to return a TileType value, not a name
            // string or an int.
            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.tileType),
                RawValue = tileType,
                ValueType = PropertyData.PropertyType.ENUM,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.tileColor),
                RawValue = tileColor,
                ValueType = PropertyData.PropertyType.ENUM,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            // groupColor has no range, so -1 and any other int are accepted as they are.
            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.groupColor),
                RawValue = groupColor,
                ValueType = PropertyData.PropertyType.INTEGER,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            // UseRange is false, so a minTiles of 0 or below is stored without any check.
            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.minTiles),
                RawValue = minTiles,
                ValueType = PropertyData.PropertyType.INTEGER,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            // The three check flags are plain BOOL values that cannot be deleted and are always
            // shown.
            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.checkTileColor),
                RawValue = checkTileColor,
                ValueType = PropertyData.PropertyType.BOOL,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.checkTileType),
                RawValue = checkTileType,
                ValueType = PropertyData.PropertyType.BOOL,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            result.Add(new PropertyData
            {
                Group = GROUP_DESTROY_TILE,
                Name = ReflectionUtils.GetMemberName(this, x => x.checkRemove),
                RawValue = checkRemove,
                ValueType = PropertyData.PropertyType.BOOL,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            return result;
        }

        /// <summary>
        /// Each field is restored by member name. A property missing from the list leaves its field
        /// unchanged and is not added, so result contains the base entries followed by only the
        /// properties that were applied.
        /// </summary>
        protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
        {
            List<PropertyData> result = base.SetBasePropertiesFromEditorProperties(properties);

            PropertyData property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.tileType));
            if (property != null)
            {
                // This unboxing cast needs RawValue to hold a TileType; any other boxed type
                // throws InvalidCastException.
                tileType = (TileType)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.tileColor));
            if (property != null)
            {
                tileColor = (TileColorType)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.groupColor));
            if (property != null)
            {
                // Unboxing needs RawValue to be exactly a boxed int. A long or double from the
                // editor would throw InvalidCastException.
                groupColor = (int)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.minTiles));
            if (property != null)
            {
                minTiles = (int)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.checkTileColor));
            if (property != null)
            {
                // The bool casts below have the same rule: a RawValue that is not a bool throws.
                checkTileColor = (bool)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.checkTileType));
            if (property != null)
            {
                checkTileType = (bool)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.checkRemove));
            if (property != null)
            {
                checkRemove = (bool)property.RawValue;
                result.Add(property);
            }

            return result;
        }
        #endregion
    }
}
