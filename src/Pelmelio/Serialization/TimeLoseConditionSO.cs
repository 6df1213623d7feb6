/*
 * Saves and restores a time lose condition's maximum time and notify interval on top of the base
 * lose-condition data. Both values are also exposed as FLOAT editor properties in the "Time"
 * group. They are read back by member name and appended to the base property list in the same
 * order.
 */
using Pelmelio.Core.Data.Condition;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
	[System.Serializable]
	[CustomSerializer(typeof(TimeLoseCondition))]
	public class TimeLoseConditionSO : AbstractLoseConditionSO
	{
		public const string GROUP_TIME = "Time";

		/// <summary>
		/// These fields have no JsonProperty attributes, so they are written under their own names.
		/// </summary>
		public float maxTime;
		public float notifyInterval;
		
		public TimeLoseConditionSO() : base() { }

		public TimeLoseConditionSO(object objectToCompare) : base(objectToCompare) { }
		
		public TimeLoseConditionSO(Core.Data.BaseSet dataSet) : base(dataSet) { }

		/// <summary>
		/// The base step runs first, then both values are copied from the component; Deserialize
		/// mirrors this order.
		/// </summary>
		public override void Serialize(object obj)
		{
			base.Serialize(obj);
			TimeLoseCondition originalObject = obj as TimeLoseCondition;

			maxTime        = originalObject.MaxTime;
			notifyInterval = originalObject.NotifyInterval;
		}

		public override void Deserialize(object obj)
		{
			base.Deserialize(obj);
			TimeLoseCondition originalObject = obj as TimeLoseCondition;

			originalObject.MaxTime        = maxTime;
			originalObject.NotifyInterval = notifyInterval;
		}
		
		/// <summary>
		/// Appends two visible, non-deletable FLOAT entries holding the boxed current values after
		/// the base entries.
		/// </summary>
		protected override List<PropertyData> GetBaseEditorProperties()
		{
			List<PropertyData> baseProperties = base.GetBaseEditorProperties();

			baseProperties.Add(new PropertyData {
                Group       = GROUP_TIME,
                Name        = ReflectionUtils.GetMemberName(this, x => x.maxTime),
                RawValue    = maxTime,
                ValueType   = PropertyData.PropertyType.FLOAT,
                UseRange    = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
			});

			baseProperties.Add(new PropertyData {
                Group       = GROUP_TIME,
                Name        = ReflectionUtils.GetMemberName(this, x => x.notifyInterval),
                RawValue    = notifyInterval,
                ValueType   = PropertyData.PropertyType.FLOAT,
                UseRange    = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
			});

			return baseProperties;
		}

		protected override List<PropertyData> SetBasePropertiesFromEditorProperties(List<PropertyData> properties)
		{
			// The base call returns the base properties it consumed, and the two time properties
			// are appended to that list.
			List<PropertyData> baseProperties = base.SetBasePropertiesFromEditorProperties(properties);
			
			PropertyData property;
			
			property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.maxTime));
			// The cast unboxes, so RawValue must hold a boxed float; a boxed double or int throws
			// InvalidCastException.
			maxTime = (float)property.RawValue;
			baseProperties.Add(property);

			property = LevelGameObjectSerializer.GetPropertyByName(properties, ReflectionUtils.GetMemberName(this, x => x.notifyInterval));
			// The same boxed-float rule applies here.
			notifyInterval = (float)property.RawValue;
			baseProperties.Add(property);

			return baseProperties;
		}

	}
}
