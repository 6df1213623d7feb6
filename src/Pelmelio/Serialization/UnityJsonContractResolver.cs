/*
 * Adjusts Json.NET contracts for Unity objects. A member is left out when it is declared by a
 * UnityEngine type or a listed declaring type, when its type or collection element type is listed,
 * or when it is not writable. Collection members are replaced rather than added to when populated.
 * ScriptableObject members, GameObjects, collections of GameObject or MonoBehaviour, enums when
 * EnumsWithType is set, and other UnityEngine types each get their own converter. GameObjectMerger
 * sets the three options before each use.
 */
using Pelmelio.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Pelmelio.Serialization
{

  public class UnityJsonContractResolver : DefaultContractResolver
  {
    private List<Type> declaringTypesToIgnore;
    private List<Type> typesToIgnore;
    private bool enumsWithType;

    public List<Type> DeclaringTypesToIgnore { set { declaringTypesToIgnore = value; } }
    public List<Type> TypesToIgnore { set { typesToIgnore = value; } }

    public bool EnumsWithType { set { enumsWithType = value; } }

    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
      // -- exclude unity internal params
      if (member.DeclaringType.Namespace == "UnityEngine")
      {
        return null;
      }

      if (declaringTypesToIgnore != null && declaringTypesToIgnore.Contains(member.DeclaringType))
      {
        return null;
      }

      if (this.typesToIgnore != null)
      {

        Type memberType = null;
        if (member.MemberType == MemberTypes.Field)
        {
          memberType = (member as FieldInfo).FieldType;
        }
        else if (member.MemberType == MemberTypes.Property)
        {
          memberType = (member as PropertyInfo).PropertyType;
        }

        if (memberType != null && typesToIgnore.Contains(memberType))
        {
          return null;
        }

        Type collectionType = memberType.GetCollectionType();
        if (collectionType != null && typesToIgnore.Contains(collectionType))
        {
          return null;
        }
      }


      JsonProperty property = base.CreateProperty(member, memberSerialization);

      // Read-only members are dropped because PopulateObject could not write their values back.
      if (!property.Writable)
      {
        return null;
      }


      if (property.PropertyType.IsCollection())
      {
        // Replace makes populate build a new collection instead of adding to the existing one; for
        // example, list [1,2] populated with [3] becomes [3], not [1,2,3].
        property.ObjectCreationHandling = ObjectCreationHandling.Replace;
      }
      else if (typeof(ScriptableObject).IsAssignableFrom(property.PropertyType))
      {
        property.Converter = new UnityEngineJsonConverter();
      }

      return property;
    }

    protected override JsonContract CreateContract(Type objectType)
    {
      JsonContract contract = base.CreateContract(objectType);

      // The order of checks matters: GameObject and GameObject arrays also report the UnityEngine
      // namespace, so the namespace test must come last.
      if (objectType == typeof(GameObject))
      {
        contract.Converter = new GameObjectJsonConverter();
      }
      else if (objectType.IsCollection<GameObject>())
      {
        contract.Converter = new GameObjectCollectionJsonConverter();
      }
      else if (objectType.IsCollection<MonoBehaviour>())
      {
        contract.Converter = new MonoBehaviourCollectionJsonConverter();
      }
      else if (enumsWithType && objectType.BaseType == typeof(Enum))
      {
        contract.Converter = new EnumJsonConverter();
      }
      else if (objectType.Namespace == "UnityEngine")
      {
        contract.Converter = new UnityEngineJsonConverter();
      }
      return contract;
    }

  }
}
