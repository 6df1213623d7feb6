/*
 * Defines a class-only attribute that stores a Type given at construction and exposes it read-only
 * as TileType.
 */
using Pelmelio.Core.BoardElement;
using System;


namespace Pelmelio.Core.Data
{
    /// <summary>
    /// Subclasses of a marked class do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CustomRuleEntryPropertiesAttribute : Attribute
    {
        private Type tileType;

        public CustomRuleEntryPropertiesAttribute(Type type)
        {
            tileType = type;
        }

        public Type TileType
        {
            get
            {
                return tileType;
            }
        }
    }

}
