/*
 * Copies the shared flags of an AbstractWinCondition component into a JSON-serializable object and
 * back, and offers two of those flags as level-editor properties. Serialize reads the flags from
 * the live component after the base step has run. Deserialize writes the flags back, then attaches
 * the component to the WinConditionsSet of the nearest BoardData parent. SerializeId depends on
 * that attachment: when a set is present, the id is the prefab id that the set reports for the
 * component's GameObject. Subclasses extend each of these steps and call the base first.
 */
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Serialization.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
    [Serializable]
    [CustomSerializer(typeof(AbstractWinCondition))]
    public class AbstractWinConditionSO : SerializableObjectWithDataSet
    {
        /// <summary>
        /// The short JSON keys are the names stored in saved data, so data saved under an old key
        /// will not load into a field whose key has been renamed.
        /// </summary>
        [JsonProperty("comb")]
        public bool isCombined;

        [JsonProperty("o")]
        public bool isOptional;

        /// <summary>
        /// isCompleted is saved and restored, but it is not listed in the editor properties below.
        /// </summary>
        [JsonProperty("comp")]
        public bool isCompleted;

        public AbstractWinConditionSO() { }
        public AbstractWinConditionSO(object objectToCompare) : base(objectToCompare) { }
        public AbstractWinConditionSO(BaseSet dataSet) : base(dataSet) { }

        public override void Serialize(object obj)
        {
            // The base runs first so that its state is in place before these flags are copied. obj
            // must be an AbstractWinCondition, because a failed cast leaves winCondition null.
            base.Serialize(obj);
            var winCondition = obj as AbstractWinCondition;

            isCombined = winCondition.isCombined;
            isOptional = winCondition.isOptional;
            isCompleted = winCondition.isCompleted;
        }

        public override void Deserialize(object obj)
        {
            base.Deserialize(obj);
            var winCondition = obj as AbstractWinCondition;

            winCondition.isCombined = isCombined;
            winCondition.isOptional = isOptional;
            winCondition.isCompleted = isCompleted;

            // GetComponentInParent searches this GameObject and then its parents. If no BoardData
            // is found, the component's current WinConditionsSet is left as it is.
            BoardData boardData = winCondition.GetComponentInParent<BoardData>();
            if (boardData != null)
            {
                winCondition.WinConditionsSet = boardData.WinConditionsSet;
            }
        }

        protected override string SerializeId(object obj)
        {
            string result = null;

            AbstractWinCondition winCondition = obj as AbstractWinCondition;

            // When a set is attached, the id names a prefab in that set. CombinedWinConditionSO
            // later hands this kind of id to InstantiatePrefabById to rebuild a child.
            if (winCondition.WinConditionsSet != null)
            {
                result = winCondition.WinConditionsSet.GetPrefabId(winCondition.gameObject);
            }
            else
            {
                result = base.SerializeId(obj);
            }
            
            return result;
        }

        protected override List<PropertyData> GetBaseEditorProperties()
        {
            List<PropertyData> result = base.GetBaseEditorProperties();

            // Both flags go in the "Core" group as plain BOOL values with no range and cannot be
            // deleted.
            result.Add(new PropertyData
            {
                Group = "Core",
                Name = ReflectionUtils.GetMemberName(this, x => x.isCombined),
                RawValue = isCombined,
                ValueType = PropertyData.PropertyType.BOOL,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            result.Add(new PropertyData
            {
                Group = "Core",
                Name = ReflectionUtils.GetMemberName(this, x => x.isOptional),
                RawValue = isOptional,
                ValueType = PropertyData.PropertyType.BOOL,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            return result;
        }

        protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
        {
            List<PropertyData> result = base.SetBasePropertiesFromEditorProperties(properties);

            // Each property is found by the field's member name, so the name must match the one
            // used in GetBaseEditorProperties. If a property is missing, the field keeps its value
            // and nothing is added to result.
            PropertyData property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.isCombined));
            if(property != null)
            {
                isCombined = (bool)property.RawValue;
                result.Add(property);
            }

            property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.isOptional));
            if (property != null)
            {
                isOptional = (bool)property.RawValue;
                result.Add(property);
            }

            return result;
        }

        /// <summary>
        /// Does nothing here; subclasses may override it to derive their objectives from the board
        /// data.
        /// </summary>
        public virtual void CalculateObjectives(BoardDataSO boardData)
        {

        }
    }
}
