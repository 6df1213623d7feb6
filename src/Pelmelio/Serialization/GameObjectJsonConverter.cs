/*
 * Writes a GameObject as a JSON object with one property per component, keyed as "$index$type".
 * Reading such JSON fills the components already on an existing GameObject instead of creating
 * anything. The key holds the component's position in GetComponents and its full type name, so
 * reading can find the same slot and check that the type still matches. CanConvert returns false,
 * so the converter acts only where it is assigned directly, as the contract resolver does for the
 * GameObject contract.
 */
using Pelmelio.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using UnityEngine;

namespace Pelmelio.Serialization
{
  public class GameObjectJsonConverter : JsonConverter
  {

    #region Read/Write Methods

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      GameObject gameObject = value as GameObject;

      if (gameObject == null)
      {
        writer.WriteNull();
        return;
      }

      Component[] components = gameObject.GetComponents<Component>();
      if (components != null && components.Length > 0)
      {
        writer.WriteStartObject();
        {
          JToken marshalledComponent;
          JObject componentObject;
          JProperty componentProperty;
          string componentPropertyName;

          for (int i = 0; i < components.Length; i++)
          {
            // Each component goes through the same serializer, so the contract resolver's rules
            // apply to it. A component whose JSON is not an object is skipped, but its index still
            // counts, which keeps later keys aligned with GetComponents.
            marshalledComponent = JToken.FromObject(components[i], serializer);
            if (marshalledComponent.Type != JTokenType.Object)
            {
              continue;
            }

            componentObject = (JObject)marshalledComponent;
            // For example, a Transform at index 0 is keyed "$0$UnityEngine.Transform"; splitting
            // that on '$' gives an empty first part, then the index, then the type name.
            componentPropertyName = GetComponentPropertyName(components[i], i);
            componentProperty = new JProperty(componentPropertyName, componentObject);

            componentProperty.WriteTo(writer);
          }
        }
        writer.WriteEndObject();
      }
      else
      {
        writer.WriteNull();
      }
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      // Without an existing GameObject there is nothing to fill, so the value is skipped and null
      // is returned.
      if (existingValue == null)
      {
        reader.Skip();
        return null;
      }

      GameObject existingGO = existingValue as GameObject;
      if (existingGO == null)
      {
        reader.Skip();
        return null;
      }

      if (reader.TokenType == JsonToken.EndObject)
      {
        return null;
      }

      Component[] existingComponents = existingGO.GetComponents<Component>();
      if (existingComponents == null || (existingComponents.Length == 0))
      {
        reader.Skip();
        return null;
      }

      // The whole value is read as a JObject so its properties can be walked by name.
      object loadedObject = serializer.Deserialize(reader);
      JObject jsonObject = (JObject)loadedObject;

      // For each component node in the object, find the right matching
      // component on the game object and populate it with its data.
      var properties = jsonObject.Properties().ToList();
      {

        for (int i = 0; i < properties.Count; i++)
        {
          JProperty property = properties[i];
          // A name that does not split into three '$'-separated parts gives -1 and is skipped.
          int componentIndex = GetComponentInfoFromPropertyName(property.Name, out Type type);

          if (componentIndex < 0)
          {
            continue;
          }

          Component targetComponent = existingComponents[componentIndex];
          // A different component type in that slot, as after components were added or removed,
          // leaves the entry unused.
          if (targetComponent.GetType() != type)
          {
            continue;
          }

          JToken jsonComponent = property.Value;

          using (JsonReader jsonComponentReader = jsonComponent.CreateReader())
          {
            // Populate writes into the live component rather than creating a new one.
            serializer.Populate(jsonComponentReader, targetComponent);
          }
        }
      }

      // The result is the same GameObject that was passed in, now filled.
      return existingValue;
    }

    #endregion

    #region Public Properties and Methods
    public override bool CanRead => true;

    public override bool CanConvert(Type objectType)
    {
      return false;
    }

    #endregion

    #region Private Methods

    private string GetComponentPropertyName(Component comp, int index)
    {
      return $"${index}${comp.GetType()}";
    }

    private int GetComponentInfoFromPropertyName(string propertyName, out Type type)
    {
      string[] parts = propertyName.Split(new char[]
            {
                '$'
            });
      if (parts == null || parts.Length != 3)
      {
        type = null;
        return -1;
      }

      // A name found in none of the loaded assemblies gives null; that entry then
      // never matches and is skipped.
      type = Type.GetType(parts[2]) ?? AppDomain.CurrentDomain.GetAssemblies()
        .Select(a => a.GetType(parts[2])).FirstOrDefault(t => t != null);
      // int.Parse throws if the middle part is not an integer.
      return int.Parse(parts[1]);
    }

    #endregion

  }
}
