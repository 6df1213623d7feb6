/*
 * Stores one named tile property as JSON text plus a type tag, so Unity can serialize values of
 * several kinds in one string field. ObjectValue is the hub. Its getter deserializes
 * serializedValue into the CLR type that GetAppliedType picks from PropertyType (and from
 * enumTypeName for ENUM), and its setter serializes back. The typed accessors all go through
 * ObjectValue and write a default back when the value is empty, so a read can change the stored
 * text. Changing PropertyType or EnumTypeName clears the value, so the type must be set before the
 * value.
 */
using Pelmelio.Serialization;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    [Serializable]
    public class PropertyData
    {
        public string name;
        [SerializeField]
        private PropertyType propertyType;
        /// <summary>
        /// JSON text of the current value; null or empty means no value, and every typed getter
        /// treats that as its default.
        /// </summary>
        [SerializeField]
        private String serializedValue;
        /// <summary>
        /// Name that ReflectionUtils.GetEnumType resolves when PropertyType is ENUM; it is not used
        /// for other types.
        /// </summary>
        [SerializeField]
        private String enumTypeName;
        public PropertyContext context;

        public string SerializedValue
        {
            get
            {
                return serializedValue;
            }

            set
            {
                serializedValue = value;
            }
        }

        public PropertyType PropertyType
        {
            get
            {
                return propertyType;
            }

            set
            {
                if (propertyType != value)
                {
                    propertyType = value;
                    // reset of serializedValue to avoid
                    // property's values with wrong type
                    ObjectValue = null;
                }
            }
        }

        public string EnumTypeName
        {
            get
            {
                return enumTypeName;
            }
            set
            {
                if (enumTypeName != value)
                {
                    enumTypeName = value;
                    // reset of serializedValue to avoid
                    // property's values with wrong type
                    ObjectValue = null;
                }
            }
        }

        public object ObjectValue
        {
            get
            {
                if (String.IsNullOrEmpty(serializedValue))
                {
                    return null;
                }

                // If the enum type name cannot be resolved, GetAppliedType yields null and
                // Deserialize returns null, so the property reads as empty.
                return Deserialize(serializedValue, GetAppliedType());
            }
            set
            {
                // value is null
                if (value == null)
                {
                    serializedValue = null;
                    return;
                }

                // On every change we serialize the value
                // getter will provide different returned
                // instance but restore the value from the
                // current serialized content
                serializedValue = Serialize(value, GetAppliedType());
            }
        }

        public Boolean BoolValue
        {
            get
            {
                // An empty value is stored as false before returning, so the first read writes
                // "false" into serializedValue; the cast needs PropertyType to be BOOL so the
                // round trip gives back a bool.
                if (ObjectValue == null) ObjectValue = default(bool);
                return (bool)ObjectValue;
            }
            set { ObjectValue = value; }
        }

        public String StringValue
        {
            get { return ObjectValue as String; }
            set { ObjectValue = value; }
        }

        public int IntValue
        {
            get
            {
                // Empty becomes 0 and a string is parsed, e.g. "42" becomes 42 and "4x" becomes 0;
                // the result is written back before the cast below.
                object current = ObjectValue;
                if (current == null) ObjectValue = current = default(int);
                else if (current.GetType() == typeof(string))
                {
                    int rslt;

                    if (Int32.TryParse(current as String, out rslt))
                    {
                        ObjectValue = current = rslt;
                    }
                    else
                    {
                        ObjectValue = current = default(int);
                    }
                }                

                return (int)current;
            }
            set { ObjectValue = value; }
        }

        public float FloatValue
        {
            get
            {
                // Empty becomes 0f; strings and doubles are turned into a float and written back,
                // since the cast below only unboxes a float.
                object current = ObjectValue;
                if (current == null) ObjectValue = current = default(float);
                else if (current.GetType() == typeof(string))
                {
                    float rslt;

                    if (float.TryParse(current as String, out rslt))
                    {
                        ObjectValue = current = rslt;
                    }
                    else
                    {   
                        ObjectValue = current = default(float);
                    }
                }
                else if (current.GetType() == typeof(double))
                {
                    float rslt;

                    // A double goes through its text form, e.g. 0.5 becomes "0.5" and then 0.5f,
                    // falling back to 0 when parsing fails.
                    if (float.TryParse(current.ToString(), out rslt))
                    {
                        ObjectValue = current = rslt;
                    }
                    else
                    {
                        ObjectValue = current = default(float);
                    }
                }

                return (float)current;
            }
            set { ObjectValue = value; }
        }

        public Enum EnumValue
        {
            get
            {
                // An empty enum value is filled with the default enum of EnumTypeName and stored;
                // with no type name the value stays null.
                if (ObjectValue == null)
                {
                    if (!String.IsNullOrEmpty(EnumTypeName))
                    {
                        ObjectValue = ReflectionUtils.GetDefaultEnumValue(EnumTypeName);
                    }
                    else
                    {
                        ObjectValue = null;
                    }
                }

                return ObjectValue as Enum;
            }
            set
            {
                if (value == null)
                {
                    if (!String.IsNullOrEmpty(EnumTypeName))
                    {
                        ObjectValue = ReflectionUtils.GetDefaultEnumValue(EnumTypeName);
                    }
                    else
                    {
                        ObjectValue = null;
                    }
                }
                else
                {
                    // Automatically sets the type if not set already
                    if (String.IsNullOrEmpty(EnumTypeName))
                    {
                        // The name must be set before the value, because the EnumTypeName setter
                        // clears the value on change and GetAppliedType needs the name to
                        // serialize it.
                        EnumTypeName = value.GetType().FullName;
                    }

                    ObjectValue = value;
                }
            }
        }

        /// <summary>
        /// Returns a typed value only when T agrees with PropertyType; otherwise it returns
        /// default(T), e.g. GetValue&lt;int&gt;() on a FLOAT property returns 0.
        /// </summary>
        public T GetValue<T>()
        {
            object rslt;

            if (typeof(T) == typeof(bool) && PropertyType == PropertyType.BOOL)
            {
                rslt = BoolValue;
            }
            else if (typeof(T) == typeof(int) && PropertyType == PropertyType.INTEGER)
            {
                rslt = IntValue;
            }
            else if (typeof(T) == typeof(float) && PropertyType == PropertyType.FLOAT)
            {
                rslt = FloatValue;
            }
            else if (typeof(T) == typeof(string) && PropertyType == PropertyType.STRING)
            {
                rslt = StringValue;
            }
            else if (typeof(T).IsEnum && PropertyType == PropertyType.ENUM)
            {
                rslt = EnumValue;
                if (!(rslt is T)) rslt = default(T);
            }
            else
            {
                rslt = default(T);
            }

            return (T)rslt;
        }

        /// <summary>
        /// Maps the type tag to the type used for JSON conversion; NONE and any other tag fall back
        /// to object, so JSON.NET picks the shape on reading.
        /// </summary>
        private Type GetAppliedType()
        {
            Type appliedType = null;

            if (PropertyType == PropertyType.BOOL)
            {
                appliedType = typeof(bool);
            }
            else if (PropertyType == PropertyType.INTEGER)
            {
                appliedType = typeof(int);
            }
            else if (PropertyType == PropertyType.FLOAT)
            {
                appliedType = typeof(float);
            }
            else if (PropertyType == PropertyType.STRING)
            {
                appliedType = typeof(string);
            }
            else if (PropertyType == PropertyType.ENUM)
            {
                appliedType = ReflectionUtils.GetEnumType(enumTypeName);
            }
            else
            {
                appliedType = typeof(object);
            }

            return appliedType;
        }

        private string Serialize(System.Object obj, Type type)
        {
            // If the object is null or not valid it does not need to be serialized
            if (obj == null)
            {
                return null;
            }

            // A null type, as with an unresolved enum name, makes the setter store null, so the
            // assigned value is not kept.
            if (type == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, type, null);
        }

        private System.Object Deserialize(string serObj, Type type)
        {
            // The serialized object may not contains a valid
            // value for this
            if (string.IsNullOrEmpty(serObj) || type == null)
            {
                return null;
            }

            return JsonConvert.DeserializeObject(serObj, type);
        }
    }
}
