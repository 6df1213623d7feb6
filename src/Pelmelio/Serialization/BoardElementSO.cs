/*
 * Adds the element's health value to the shared serialization of board elements. Serialize and
 * Deserialize run the base class first and then copy Health. The editor-property overrides expose
 * health as a fixed integer field and claim it back, which keeps it out of the extra parameters.
 * The comparison object is resolved lazily from the data set prefab that matches the id, then
 * cached.
 */
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;

namespace Pelmelio.Serialization
{
    [CustomSerializer (typeof (Match3BoardElement))]
    public abstract class BoardElementSO : SerializableObjectWithDataSet
    {
        [Newtonsoft.Json.JsonProperty ("h")]
        public int health;

        public BoardElementSO () : base ()
        {
        }

        public BoardElementSO (object objectToCompare) : base (objectToCompare)
        {
        }

        public BoardElementSO (BaseSet dataSet) : base (dataSet)
        {
        }

        public override void Serialize (object obj)
        {
            base.Serialize (obj);

            Match3BoardElement element = obj as Match3BoardElement;
            health = element.Health;
        }

        public override void Deserialize (object obj)
        {
            base.Deserialize (obj);

            Match3BoardElement element = obj as Match3BoardElement;
            element.Health = health;
        }

        protected override List<PropertyData> GetBaseEditorProperties ()
        {
            List<PropertyData> baseProps = base.GetBaseEditorProperties ();

            baseProps.Add (new PropertyData ()
            {
                Group = "Core",
                Name = ReflectionUtils.GetMemberName<BoardElementSO> (this, x => x.health),
                RawValue = health,
                ValueType = PropertyData.PropertyType.INTEGER,
                UseRange = false,
                MinRawValue = null,
                MaxRawValue = null,
                CanBeDeleted = false,
                IsHidden = false
            });

            return baseProps;
        }

        protected override List<PropertyData> SetBasePropertiesFromEditorProperties (List<PropertyData> properties)
        {
            List<PropertyData> baseProps = base.SetBasePropertiesFromEditorProperties (properties);

            PropertyData healthProp = LevelGameObjectSerializer.GetPropertyByName (properties, ReflectionUtils.GetMemberName<BoardElementSO> (this, x => x.health));
            // RawValue must hold a boxed int; unboxing any other numeric type throws
            // InvalidCastException.
            health = (int)healthProp.RawValue;

            // Returning the health property marks it as a base property, so
            // SetFromEditorProperties leaves it out of extraParams.
            baseProps.Add (healthProp);

            return baseProps;
        }

        protected override object GetObjectToCompare ()
        {
            // After the first successful lookup, objectToCompare is set and reused. A miss is
            // retried on the next call.
            if (objectToCompare == null && dataSet != null && !string.IsNullOrEmpty (id))
            {
                Transform prefab = dataSet.GetPrefab (id);
                if (prefab != null)
                {
                    objectToCompare = prefab.GetComponent (serializedType);
                }
            }

            return objectToCompare;
        }
    }
}
