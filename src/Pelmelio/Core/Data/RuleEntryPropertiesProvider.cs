/*
 * Connects tiles to the editor's PropertyData in both directions. GetProperties finds the
 * IRuleEntryProperties class registered for a tile's runtime type, creates it with the tile and
 * returns its list, or null at any failed step. SetProperties goes the other way: it turns the
 * edited PropertyData into a sanitized dictionary, diffs it against a snapshot of the tile's
 * params taken the first time that tile name is set, and merges the diff onto the tile. Both
 * static dictionaries last for the whole process; snapshots are keyed by tile name, so tiles with
 * the same name share one.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Serialization;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Pelmelio.Core.Data
{
    static public class RuleEntryPropertiesProvider
    {
        /// <summary>
        /// Cache from tile type to the properties class found for it; only found types are added.
        /// </summary>
        static private Dictionary<Type, Type> customRuleEntryPropertiesTypeOfTypeDict = new Dictionary<Type, Type>();

        //This Dictionary helps to set the tooling's values back into the prefab object.
        static private Dictionary<string, Dictionary<string, object>> originalPropertiesByTileName = new Dictionary<string, Dictionary<string, object>>();

        static public List<PropertyData> GetProperties(DefaultTile tile)
        {
            Type customRuleEntryPropertiesType = FindCustomRuleEntryProperties(tile.GetType());

            if (customRuleEntryPropertiesType == null)
            {
                // There is no custom rule entry properties declared for this
                // specific tile type
                return null;
            }

            // The tile is passed on for the created object to use, which fits a constructor like
            // RuleEntryProperties(DefaultTile).
            System.Object instanceObj = ReflectionUtils.CreateInstance(customRuleEntryPropertiesType, null, tile);

            if (instanceObj == null)
            {
                // We couldn't create a valid instance of custom rule entry properties object
                return null;
            }

            IRuleEntryProperties customRuleEntryProperties = instanceObj as IRuleEntryProperties;

            if (customRuleEntryProperties == null)
            {
                // The instance obj could not be cast to IRuleEntryProperties
                return null;
            }

            // The custom entry properties object gives us the properties
            // of the tooling tile as they must appear in the editor
            return customRuleEntryProperties.GetProperties();
        }

        public static void SetProperties(DefaultTile tile, List<PropertyData> properties)
        {
            List<Type> tileTypes = new List<Type>();
            //Here we reflect the hole class hierarchy and look for serializable params
            tileTypes.Add(typeof(DefaultTile));
            // The type list is always built from DefaultTile's hierarchy, whatever the tile's
            // runtime subtype is.
            tileTypes.AddRange(ReflectionUtils.GetClassHierarchy(typeof(DefaultTile)).ToList());

            //Name of the Prefab object to be used as key
            string tileName = tile.name;
            Dictionary<string, object> lastPropsDictionary;

            //The first time the property is used we add the original properties
            if (originalPropertiesByTileName.ContainsKey(tileName))
            {
                // The snapshot is never refreshed, so later calls compare against the values the
                // tile had on the first call for this name.
                lastPropsDictionary = originalPropertiesByTileName[tileName];
            }
            else //The original properties will be the ones in "last" when the propety is set for the first time
            {
                //we obtain all original properties from the prefab object
                lastPropsDictionary = GameObjectMerger.GetDictionaryOfParams(tile, tileTypes, typesToIgnore: null, enumsWithType: false);
                originalPropertiesByTileName.Add(tileName, lastPropsDictionary);
            }

            // Returns early when there is nothing to write; an empty list leaves the tile
            // untouched but the snapshot is still recorded.
            var dictionary = GetDictionaryOfParamsFromProperties(properties);

            if (dictionary == null || dictionary.Count == 0)
            {
                return;
            }

            // requiredSameParams is false: snapshot keys the properties do not name are skipped.
            var diff = GameObjectMerger.GetDiffOfDictionaries(lastPropsDictionary, dictionary, requiredSameParams: false);

            if (diff == null || diff.Count == 0)
            {
                return;
            }

            GameObjectMerger.MergeDiff(tile, diff, tileTypes, false);
        }

        static public Type GetTileTypeFromCustomRuleEntryProperties(Type type)
        {
            // Inherited attributes count, and only the first one found is used.
            var attributesIterator = type.GetCustomAttributes(typeof(CustomRuleEntryPropertiesAttribute), true).Cast<CustomRuleEntryPropertiesAttribute>();

            if (attributesIterator == null ||attributesIterator.Count() == 0)
            {
                return null;
            }

            var attribute = attributesIterator.First();
            return attribute.TileType;
        }

        /// <summary>
        /// Flattens nested dictionaries into one list. A nested dictionary holding "$enumType"
        /// becomes a single ENUM property; any other nested dictionary is expanded by recursion
        /// under its child keys, so the parent key is lost and children with the same name from
        /// different branches all appear. Example: {"speed":2, "fx":{"scale":1.5}} gives speed as
        /// INTEGER and scale as FLOAT.
        /// </summary>
        static public List<PropertyData> GetPropertiesFromDictionaryOfParams(Dictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            List<PropertyData> propertyDatas = new List<PropertyData>();

            foreach (var param in dictionary)
            {
                if (param.Value is Dictionary<string, object>)
                {
                    Dictionary<string, object> value = param.Value as Dictionary<string, object>;

                    if (value.ContainsKey("$enumType"))
                    {
                        var enumObj = GameObjectMerger.ConvertToEnum(value);

                        PropertyData enumPropData = GetPropertyFromObject(param.Key, enumObj);

                        if (enumPropData != null)
                        {
                            propertyDatas.Add(enumPropData);
                        }
                    }
                    else
                    {
                        var childrenPropertyDatas = GetPropertiesFromDictionaryOfParams(value);

                        if (childrenPropertyDatas != null && childrenPropertyDatas.Count > 0)
                        {
                            propertyDatas.AddRange(childrenPropertyDatas);

                        }
                    }
                }
                else
                {
                    PropertyData propData = GetPropertyFromObject(param.Key, param.Value);

                    if (propData != null)
                    {
                        propertyDatas.Add(propData);
                    }
                }
            }

            return propertyDatas;
        }

        /// <summary>
        /// When names repeat, the later property's value overwrites the earlier one; the dictionary
        /// then goes through SanitizeDictionary with enum processing on.
        /// </summary>
        public static Dictionary<string, object> GetDictionaryOfParamsFromProperties(List<PropertyData> properties)
        {
            if (properties == null)
            {
                return null;
            }

            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            foreach (var prop in properties)
            {
                if (!dictionary.ContainsKey(prop.name))
                {
                    dictionary.Add(prop.name, prop.ObjectValue);
                }
                else
                {
                    dictionary[prop.name] = prop.ObjectValue;
                }
            }

            return GameObjectMerger.SanitizeDictionary(dictionary, sanitizeEnumType: true);
        }

        /// <summary>
        /// Returns null for an empty name or a null value, and every caller skips null results, so
        /// such entries are dropped.
        /// </summary>
        static private PropertyData GetPropertyFromObject(string name, object value)
        {
            if (String.IsNullOrEmpty(name) || value == null)
            {
                return null;
            }

            PropertyData rslt = new PropertyData();
            rslt.name = name;
            rslt.context = PropertyContext.AUTO_GENERADED;

            Type type = value.GetType();

            // Types are matched exactly; a long is narrowed with Convert.ToInt32, which throws
            // OverflowException outside the int range, and a double loses precision when made a
            // float.
            if (type == typeof(bool))
            {
                // The type is set before each value because changing PropertyType clears the
                // stored value.
                rslt.PropertyType = PropertyType.BOOL;
                rslt.BoolValue = (bool)value;
            }
            else if (type == typeof(int) || type == typeof(long))
            {
                rslt.PropertyType = PropertyType.INTEGER;
                rslt.IntValue = Convert.ToInt32(value);
            }
            else if (type == typeof(string))
            {
                rslt.PropertyType = PropertyType.STRING;
                rslt.StringValue = (string)value;
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                rslt.PropertyType = PropertyType.FLOAT;
                rslt.FloatValue = Convert.ToSingle(value);
            }
            else if (type.BaseType == typeof(Enum))
            {
                rslt.PropertyType = PropertyType.ENUM;
                rslt.EnumValue = (Enum)value;
            }
            else
            {
                // NONE serializes against object, so the value keeps only the shape JSON.NET gives
                // it.
                rslt.PropertyType = PropertyType.NONE;
                rslt.ObjectValue = value;
            }

            return rslt;
        }

        /// <summary>
        /// A cached null is removed and returned as null; lookups that find nothing are not cached,
        /// so the attribute search runs again for each such call.
        /// </summary>
        static private Type FindCustomRuleEntryProperties(Type type)
        {
            Type customEntryPropertiesType;

            if (customRuleEntryPropertiesTypeOfTypeDict.ContainsKey(type))
            {
                customEntryPropertiesType = customRuleEntryPropertiesTypeOfTypeDict[type];

                if (customEntryPropertiesType == null)
                {
                    customRuleEntryPropertiesTypeOfTypeDict.Remove(type);
                }

                return customEntryPropertiesType;
            }

            // Since the type is not cached yet, we look up the attribute that declares its tile type
            customEntryPropertiesType = ReflectionUtils.FindCustomAttributeWithType<CustomRuleEntryPropertiesAttribute>(type, c => c.TileType);

            if (customEntryPropertiesType == null)
            {
                // We couldn't find a valid value, we return null
                return null;
            }

            customRuleEntryPropertiesTypeOfTypeDict.Add(type, customEntryPropertiesType);
            return customEntryPropertiesType;
        }
    }
}
