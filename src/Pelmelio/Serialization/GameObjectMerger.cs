/*
 * Computes and applies member differences between objects through Json.NET. An object is
 * serialized with the Unity contract resolver and turned into nested dictionaries, lists and
 * primitive values. GetDiff compares two such dictionaries and keeps the compared values that
 * differ from the original. MergeDiff turns a diff back into JSON and populates a target object
 * with it. Both directions build the same serializer settings from the same ignore lists, so the
 * members left out of a diff are also left out when it is applied. Enum entries stored as objects
 * with "$enumType" and "value" keys can be turned back into enum values while sanitizing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelmelio.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelmelio.Serialization
{
    public static class GameObjectMerger
    {
        #region Public Properties and Methods

        public static Dictionary<string, object> GetDiff(object objectOrig, object objectCompared, List<Type> declaringTypesToIgnore = null)
        {
            if (objectOrig == null || objectCompared == null)
            {
                // Null in either input gives null, as does any structural mismatch found further
                // down; an empty dictionary means the objects are equal.
                return null;
            }

            Dictionary<string, object> dictObjectOrig = GetDictionaryOfParams(objectOrig, declaringTypesToIgnore);
            Dictionary<string, object> dictObjectCompared = GetDictionaryOfParams(objectCompared, declaringTypesToIgnore);
            if (dictObjectOrig == null || dictObjectCompared == null)
            {
                return null;
            }

            // With requiredSameParams true, any key of the original missing from the compared
            // object makes the whole diff null.
            return GetDiffOfDictionaries(dictObjectOrig, dictObjectCompared, true);
        }

        public static Dictionary<string, object> GetDictionaryOfParams(object obj, List<Type> declaringTypesToIgnore = null, List<Type> typesToIgnore = null, bool enumsWithType = false)
        {
            if (obj == null)
            {
                Debug.LogError("[GameObjectMerger] Empty object");
                return null;
            }

            // The round trip through JSON text turns the object into Json.NET values: integers
            // come back as long, fractions as double, and nested objects and arrays as JObject and
            // JArray until sanitized.
            string serializedString = JsonConvert.SerializeObject(obj, GetFormatting(), GetSerializerSettings(declaringTypesToIgnore, typesToIgnore, enumsWithType));
            Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(serializedString);
            // Passing false keeps enum objects as dictionaries at this top level only, because
            // nested objects are sanitized with the enum conversion on.
            return SanitizeJsonNetDict(dict, false);
        }

        public static string GetDictionaryOfParamsString(object obj, List<Type> declaringTypesToIgnore = null, List<Type> typesToIgnore = null)
        {
            if (obj == null)
            {
                Debug.LogError("[GameObjectMerger] Empty object");
                return null;
            }
            return JsonConvert.SerializeObject(obj, GetFormatting(), GetSerializerSettings(declaringTypesToIgnore, typesToIgnore));
        }

        public static string GetDictionaryOfParamsStringFromDictionary(Dictionary<string, object> dict)
        {
            // No contract resolver is needed here, because the dictionary already holds plain
            // values.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
            };
            return JsonConvert.SerializeObject(dict, GetFormatting(), settings);
        }

        public static void MergeDiff(object objectToMerge, Dictionary<string, object> diffDict, List<Type> declaringTypesToIgnore = null, bool enumsWithType = false)
        {
            // The diff goes back to JSON text so PopulateObject can apply it with the resolver's
            // rules.
            string dictSerializedString = GetDictionaryOfParamsStringFromDictionary(diffDict);
            MergeDiff(objectToMerge, dictSerializedString, declaringTypesToIgnore, enumsWithType);
        }

        public static void MergeDiff(object objectToMerge, string diffText, List<Type> declaringTypesToIgnore = null, bool enumsWithType = false)
        {
            if (objectToMerge == null)
            {
                Debug.LogError("[GameObjectMerger] objectToMerge is NULL");
                return;
            }

            if (string.IsNullOrEmpty(diffText))
            {
                Debug.LogError("[GameObjectMerger] serialized info to populate is EMPTY");
                return;
            }

            // Only the members present in the diff are written, and all others keep their current
            // values. Collections are replaced whole because the resolver sets
            // ObjectCreationHandling.Replace on them.
            JsonConvert.PopulateObject(diffText, objectToMerge, GetSerializerSettings(declaringTypesToIgnore, null, enumsWithType));
        }

        public static void LogDictionary(Dictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> entry in dictionary)
            {
                if (entry.Value is Dictionary<string, object>)
                {
                    Debug.Log(entry.Key + "=");
                    // A nested dictionary is logged as its key followed by its own entries,
                    // recursively.
                    LogDictionary(entry.Value as Dictionary<string, object>);
                }
                else
                {
                    Debug.Log(entry.Key + "=" + entry.Value + ". type = " + entry.Value.GetType());
                }
            }
        }

        public static Dictionary<string, object> SanitizeDictionary(Dictionary<string, object> dict, bool sanitizeEnumType = true)
        {
            if (dict == null)
            {
                return null;
            }
            string dictSerializedString = GetDictionaryOfParamsStringFromDictionary(dict);
            // Re-serializing turns the values the dictionary holds into fresh Json.NET tokens, so
            // they are sanitized the same way as a serialized object.
            Dictionary<string, object> newDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(dictSerializedString);
            return SanitizeJsonNetDict(newDict, sanitizeEnumType);
        }

        public static object ConvertToEnum(Dictionary<string, object> enumDict)
        {
            // Type.GetType must be able to resolve the stored name. The value goes through
            // Convert.ToInt32 because Json.NET reads it as a long; for example, 3L becomes 3
            // before Enum.ToObject.
            string typeName = enumDict["$enumType"] as string;
            int value = Convert.ToInt32(enumDict["value"]);
            return Enum.ToObject(Type.GetType(typeName), value);
        }

        #endregion

        #region Private Methods

        private static JsonSerializerSettings GetSerializerSettings(List<Type> declaringTypesToIgnore = null, List<Type> typesToIgnore = null, bool enumsWithType = false)
        {
            // A new resolver is built for every call with the given ignore lists and enum mode, so
            // its contracts are not shared between calls.
            UnityJsonContractResolver unityContractResolver = new UnityJsonContractResolver();
            unityContractResolver.DeclaringTypesToIgnore = declaringTypesToIgnore;
            unityContractResolver.TypesToIgnore = typesToIgnore;
            unityContractResolver.EnumsWithType = enumsWithType;

            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = unityContractResolver,
            };
            return settings;
        }


        private static Formatting GetFormatting()
        {
            // The output is compact, with no indentation.
            Formatting formatting = Formatting.None;
            return formatting;
        }

        /// <summary>
        /// Walks the original's keys and, for each value that differs, adds the compared value;
        /// keys that exist only in the compared dictionary are never examined. A null original
        /// returns the compared dictionary whole, and a null compared dictionary returns null.
        /// </summary>
        public static Dictionary<string, object> GetDiffOfDictionaries(Dictionary<string, object> dictOrig, Dictionary<string, object> dictCompared, bool requiredSameParams = true)
        {
            if (dictOrig == null)
            {
                return dictCompared;
            }

            if (dictCompared == null)
            {
                return null;
            }

            Dictionary<string, object> dictDiff = new Dictionary<string, object>();


            string paramName = null;
            object valueInOrig = null;
            object valueInCompared = null;

            foreach (KeyValuePair<string, object> entry in dictOrig)
            {
                paramName = entry.Key;
                valueInOrig = entry.Value;
                if (!dictCompared.ContainsKey(paramName))
                {
                    if (requiredSameParams)
                    {
                        // For example, original {a:1, b:2} against compared {a:1} gives null,
                        // which GetDiff reports as a mismatch rather than a partial diff.
                        return null;
                    }
                    else
                    {
                        continue;
                    }
                }

                valueInCompared = dictCompared[paramName];

                // Values of different runtime types abort the whole diff; for example, a long 1
                // against a double 1.0 gives null.
                if (valueInOrig != null && valueInCompared != null && valueInOrig.GetType() != valueInCompared.GetType())
                {
                    return null;
                }

                if (valueInOrig is List<object>)
                {
                    List<object> paramListOrig = valueInOrig as List<object>;
                    List<object> paramListCompared = valueInCompared as List<object>;
                    // A list of a different length is stored whole without comparing its elements.
                    if (paramListOrig.Count != paramListCompared.Count)
                    {
                        dictDiff.Add(paramName, paramListCompared);
                        continue;
                    }

                    for (int i = 0; i < paramListOrig.Count; i++)
                    {
                        if ((paramListOrig[i] is Dictionary<string, object>) && (paramListCompared[i] is Dictionary<string, object>))
                        {
                            // Element dictionaries are compared recursively, and any difference
                            // stores the entire compared list so a merge replaces the whole
                            // collection. A null subdiff counts as no difference here.
                            Dictionary<string, object> subDictDiff = GetDiffOfDictionaries(paramListOrig[i] as Dictionary<string, object>, paramListCompared[i] as Dictionary<string, object>);
                            if (subDictDiff != null && (subDictDiff.Count > 0))
                            {
                                dictDiff.Add(paramName, paramListCompared);
                                break;
                            }
                        }
                        else
                        {
                            // The first unequal pair of scalar elements stores the list and stops
                            // the scan.
                            if (!AreEqualObjects(paramListOrig[i], paramListCompared[i]))
                            {
                                dictDiff.Add(paramName, valueInCompared);
                                break;
                            }
                        }
                    }

                }
                else if (valueInOrig is Dictionary<string, object>)
                {
                    // A changed nested dictionary is stored whole, since PopulateObject rebuilds
                    // struct members. A null subdiff, meaning a
                    // structural mismatch below, is dropped as if equal.
                    Dictionary<string, object> subDictDiff = GetDiffOfDictionaries(valueInOrig as Dictionary<string, object>, valueInCompared as Dictionary<string, object>);
                    if (subDictDiff != null && (subDictDiff.Count > 0))
                    {
                        dictDiff.Add(paramName, valueInCompared);
                    }
                }
                else
                {
                    if (!AreEqualObjects(valueInOrig, valueInCompared))
                    {
                        // For example, original speed 2 against compared speed 3 adds speed = 3,
                        // and equal values add nothing.
                        dictDiff.Add(paramName, valueInCompared);
                    }
                }
            }
            return dictDiff;
        }

        /// <summary>
        /// Converts JObject and array values into Dictionary&lt;string, object&gt; and
        /// List&lt;object&gt;, recursively, so the diff code works on plain collections; scalar
        /// values are copied through as they are.
        /// </summary>
        private static Dictionary<string, object> SanitizeJsonNetDict(Dictionary<string, object> jsonNetDict, bool sanitizeEnumType = true)
        {
            Dictionary<string, object> sanitizedDict = new Dictionary<string, object>();
            string paramName = null;
            object value = null;
            foreach (KeyValuePair<string, object> entry in jsonNetDict)
            {
                paramName = entry.Key;
                value = entry.Value;
                if (value is JObject)
                {
                    JObject jObject = value as JObject;
                    Dictionary<string, object> innerDict = jObject.ToObject<Dictionary<string, object>>();

                    // The enum conversion is decided per level, and recursion into a nested object
                    // always passes true.
                    if (sanitizeEnumType && innerDict.ContainsKey("$enumType"))
                    {
                        // this is enum with custom-type property
                        sanitizedDict.Add(paramName, ConvertToEnum(innerDict));
                    }
                    else
                    {
                        sanitizedDict.Add(paramName, SanitizeJsonNetDict(innerDict, true));
                    }
                }
                else if (value is JContainer)
                {
                    // Element objects become sanitized dictionaries, and other elements are
                    // converted with ToObject<object>; an empty array gives an empty list.
                    JContainer jContainer = value as JContainer;
                    List<object> list = new List<object>();
                    if (jContainer.Count > 0)
                    {
                        foreach (JToken child in jContainer)
                        {
                            if (child.Type == JTokenType.Object)
                            {
                                Dictionary<string, object> innerDict = child.ToObject<Dictionary<string, object>>();
                                Dictionary<string, object> innerDictSanitized = SanitizeJsonNetDict(innerDict, sanitizeEnumType);
                                list.Add(innerDictSanitized);
                            }
                            else
                            {
                                list.Add(child.ToObject<object>());
                            }
                        }
                    }
                    sanitizedDict.Add(paramName, list);
                }
                else
                {
                    sanitizedDict.Add(paramName, value);
                }
            }
            return sanitizedDict;
        }

        /// <summary>
        /// Tokens left inside lists are compared by value with DeepEquals. Other values use Equals,
        /// so a long 5 and a double 5.0 count as different.
        /// </summary>
        private static bool AreEqualObjects(object valueInComponentOrig, object valueInComponentCompared)
        {
            // return true if both objects are null references or both are different objects but are equals
            if (valueInComponentOrig is JToken && valueInComponentCompared is JToken)
            {
                return JToken.DeepEquals((JToken)valueInComponentOrig, (JToken)valueInComponentCompared);
            }

            return (valueInComponentOrig == null && valueInComponentCompared == null) ||
              (valueInComponentOrig != null && valueInComponentOrig.Equals(valueInComponentCompared));
        }
        #endregion

    }

}
