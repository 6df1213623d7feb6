/*
 * Turns a DefaultTile instance into the PropertyData list shown in the editor tooling. The
 * constructor reads the tile type from the CustomRuleEntryProperties attribute on the runtime
 * class, so a subclass with its own attribute gets its own tile type. GetProperties collects the
 * tile's params into a dictionary with GameObjectMerger, skipping members declared on the ignored
 * types, and lets RuleEntryPropertiesProvider convert that dictionary. Subclasses can override
 * GetDeclaringTypesToIgnore to hide more of the class hierarchy.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmelio.Core.Data
{
    [CustomRuleEntryProperties(typeof(DefaultTile))]
    public class RuleEntryProperties : IRuleEntryProperties
    {
        protected Type tileType;

        protected DefaultTile sourceTile;

        public RuleEntryProperties(DefaultTile sourceTile)
        {
            this.sourceTile = sourceTile;
            // GetType() is used instead of a fixed type so a subclass's own attribute applies;
            // with no attribute, tileType is null.
            this.tileType = RuleEntryPropertiesProvider.GetTileTypeFromCustomRuleEntryProperties(this.GetType());
        }

        public List<PropertyData> GetProperties()
        {
            //Here we reflect the hole class hierarchy and look for serializable params
            List<Type> declaringTypesToIgnore = GetDeclaringTypesToIgnore();

            //We create a dinamic object, which is a dictionary filled with params from sourceTile object.
            Dictionary<string, object> dinamicObj = GameObjectMerger.GetDictionaryOfParams(sourceTile, declaringTypesToIgnore, typesToIgnore: null, enumsWithType: true);

            //We obtain the List of PropertyData objects to be set into the Inspector Tooling.
            List<PropertyData> propertyDatas = RuleEntryPropertiesProvider.GetPropertiesFromDictionaryOfParams(dinamicObj);

            return propertyDatas;
        }

        /// <summary>
        /// Ignores tileType itself and every class in its hierarchy that has a custom serializer.
        /// </summary>
        virtual public List<Type> GetDeclaringTypesToIgnore()
        {
            List<Type> typesToIgnore = new List<Type>();
            typesToIgnore.Add(tileType);

            IEnumerable<Type> hierarchyIter = ReflectionUtils.GetClassHierarchy(tileType);

            foreach (Type t in hierarchyIter)
            {
                if (Serializer.HasCustomSerializer(t))
                {
                    typesToIgnore.Add(t);
                }
            }

            return typesToIgnore;
        }
    }
}
