using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Pelmelio.Serialization
{
	/// <summary>
	/// Engine types in params: a value type (Vector3, Color...) is written as its public fields, an
	/// array of them as a list; a reference to an engine object (a prefab, a sprite, a set) cannot
	/// be written, so it is written as null and reading leaves the member's reference as it is.
	/// </summary>
	public class UnityEngineJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType.Namespace == "UnityEngine";
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null || value is UnityEngine.Object)
			{
				writer.WriteNull();
				return;
			}
			if (value is Array array)
			{
				writer.WriteStartArray();
				foreach (object item in array)
					serializer.Serialize(writer, item);
				writer.WriteEndArray();
				return;
			}
			writer.WriteStartObject();
			foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				writer.WritePropertyName(field.Name);
				serializer.Serialize(writer, field.GetValue(value));
			}
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			Type elementType = objectType.GetElementType();
			if (objectType.IsArray && token.Type == JTokenType.Array && !typeof(UnityEngine.Object).IsAssignableFrom(elementType))
			{
				Array array = Array.CreateInstance(elementType, ((JArray)token).Count);
				for (int i = 0; i < array.Length; i++)
					array.SetValue(token[i].ToObject(elementType, serializer), i);
				return array;
			}
			if (objectType.IsArray || typeof(UnityEngine.Object).IsAssignableFrom(objectType) || token.Type != JTokenType.Object)
				return existingValue ?? (objectType.IsValueType ? Activator.CreateInstance(objectType) : null);

			object target = existingValue ?? Activator.CreateInstance(objectType);
			foreach (FieldInfo field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				JToken fieldToken = token[field.Name];
				if (fieldToken != null)
					field.SetValue(target, fieldToken.ToObject(field.FieldType, serializer));
			}
			return target;
		}
	}

	/// <summary>Collections of scene objects are references: written as null, kept as they are on reading.</summary>
	public class GameObjectCollectionJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return false;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteNull();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JToken.Load(reader);
			return existingValue;
		}
	}

	public class MonoBehaviourCollectionJsonConverter : GameObjectCollectionJsonConverter
	{
	}

	/// <summary>
	/// Enums with their type: {"$enumType": type name, "value": number}, the form
	/// GameObjectMerger.ConvertToEnum reads. A plain number or name is read too.
	/// </summary>
	public class EnumJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType.IsEnum;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("$enumType");
			writer.WriteValue(value.GetType().AssemblyQualifiedName);
			writer.WritePropertyName("value");
			writer.WriteValue(Convert.ToInt64(value));
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			Type enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
			JToken token = JToken.Load(reader);
			if (token.Type == JTokenType.Object)
				token = token["value"];
			if (token.Type == JTokenType.String)
				return Enum.Parse(enumType, (string)token);
			return Enum.ToObject(enumType, (long)token);
		}
	}
}
