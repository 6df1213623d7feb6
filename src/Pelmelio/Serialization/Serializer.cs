/*
 * Finds the serializable class that handles a runtime type by its CustomSerializer attribute,
 * creates it through reflection and has it copy the object's state. Both directions of the type
 * lookup are cached in static dictionaries, so the attribute scan runs only on the first call for
 * each type. The typed helpers differ only in the constructor arguments they pass to the
 * serializable class, such as a prefab to compare against or a BaseSet.
 * CreateDeserializedGameObject works the other way: it adds the component type named by a
 * serializer to a new GameObject and fills it in.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelmelio.Serialization
{
    public static class Serializer
    {
        /// <summary>
        /// Maps a runtime type to its serializer type. FindCustomSerializer fills it.
        /// </summary>
        private static Dictionary<Type, Type> serializableObjectsTypeOfTypeDict = new Dictionary<Type, Type>();
        /// <summary>
        /// Maps a serializer type back to the type named in its attribute.
        /// GetSerializedTypeFromCustomSerializer fills it.
        /// </summary>
        private static Dictionary<Type, Type> serializedTypeOfCustomSerializerDict = new Dictionary<Type, Type>();
        /// <summary>
        /// Returns null instead of throwing when obj is null, no serializer is found, creation
        /// fails, or the created object is not an ISerializableObject.
        /// </summary>
        public static ISerializableObject Serialize(object obj, params object[] constructorParams)
        {
            ISerializableObject result = null;

            if(obj == null)
            {
                return result;
            }

            Type t = FindCustomSerializer(obj.GetType());
            

            if (t == null)
            {
                return result;
            }
            // constructorParams choose the constructor overload. For example, a single BaseSet
            // selects the AbstractWinConditionSO(BaseSet) constructor.
            object instance = ReflectionUtils.CreateInstance(t, null, constructorParams);
            if (instance == null)
            {
                return result;
            }

            
            result = instance as ISerializableObject;
            if (result == null)
            {
                return result;
            }

            // Serialize runs after construction, so the constructor's arguments are already in
            // place when state is copied.
            result.Serialize(obj);

            return result;
        }

        public static T Serialize<T>(object obj, params object[] constructorParams) where T : ISerializableObject
        {
            // The cast throws InvalidCastException if the serializer found is not a T. A null
            // result casts to null.
            return (T)Serialize(obj, constructorParams);
        }

        /// <summary>
        /// Serialize the object comparing with a prefab.
        /// </summary>
        public static T SerializeComparingWithPrefab<T>(MonoBehaviour obj, MonoBehaviour objToCompare) where T : ISerializableObject
        {
            return (T)Serialize(obj, objToCompare);
        }

        public static T SerializePrefab<T>(MonoBehaviour obj, params object[] constructorParams) where T : ISerializableObject
        {
            return (T)Serialize(obj, null, constructorParams);
        }

        public static T SerializeWithDataSet<T>(object obj, BaseSet dataSet) where T : ISerializableObject
        {
            return (T)Serialize(obj, dataSet);
        }

        public static T CreateDeserializedGameObject<T>(ISerializableObject serializableObject) where T : MonoBehaviour
        {
            // serializableObject must not be null. A type without the attribute gives a null t,
            // and AddComponent cannot add it.
            Type t = GetSerializedTypeFromCustomSerializer(serializableObject.GetType());
            // The new GameObject is created at the scene root with no parent.
            GameObject instance = new GameObject();
            T result = (T)instance.AddComponent(t);

            serializableObject.Deserialize(result);

            return result;
        }

        public static bool HasCustomSerializer(Type type)
        {
            return FindCustomSerializer(type) != null;
        }

        public static Type GetSerializedTypeFromCustomSerializer(Type type)
        {
            if (serializedTypeOfCustomSerializerDict.ContainsKey(type))
            {
                return serializedTypeOfCustomSerializerDict[type];
            }
            // Because the inherit flag is true, a serializer subclass without its own attribute
            // reuses its base class's attribute.
            IEnumerable<CustomSerializerAttribute> attributes = type.GetCustomAttributes(typeof(CustomSerializerAttribute), true).Cast<CustomSerializerAttribute>();

            if (attributes == null || attributes.Count() == 0)
            {
                return null;
            }

            // When several attributes apply, only the first is used, and that result is cached for
            // this type.
            CustomSerializerAttribute attr = attributes.First();
            Type t = attr.SerializedType;
            serializedTypeOfCustomSerializerDict.Add(type, t);

            return t;
        }

        private static Type FindCustomSerializer(Type type)
        {
            Type t = null;

            if (serializableObjectsTypeOfTypeDict.ContainsKey(type))
            {
                t = serializableObjectsTypeOfTypeDict[type];
                if(t == null)
                {
                    serializableObjectsTypeOfTypeDict.Remove(type);
                }
                return t;
            }

            t = ReflectionUtils.FindCustomAttributeWithType<CustomSerializerAttribute>(type, c => c.SerializedType);

            // A null result is not cached, so a type without a serializer is scanned again on
            // every call.
            if (t == null)
            {
                return null;
            }

            serializableObjectsTypeOfTypeDict.Add(type, t);

            return t;
        }
    }
}
