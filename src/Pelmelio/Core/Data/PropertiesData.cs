/*
 * Holds a tile's PropertyData list and looks entries up by name. Lookups return the first entry
 * with that name, so a later duplicate is never read; a missing name gives null or default(T).
 * FilterByContext returns a new list, but its entries are the same PropertyData objects, so edits
 * to them show in properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmelio.Core.Data
{
    [Serializable]
    public class PropertiesData
    {
        public List<PropertyData> properties = new List<PropertyData>();

        public object GetValue(string paramName)
        {
            var property = GetPropertyData(paramName);

            if (property == null)
            {
                return null;
            }

            return property.ObjectValue;
        }

        public T GetValue<T>(string paramName)
        {
            var property = GetPropertyData(paramName);

            if (property == null)
            {
                return default(T);
            }

            return property.GetValue<T>();
        }

        public PropertyData GetPropertyData(string paramName)
        {
            var rslt = properties.FirstOrDefault(p => p.name == paramName);
            return rslt;
        }

        public List<PropertyData> FilterByContext(PropertyContext context)
        {
            IEnumerable<PropertyData> rslt = properties.Where(p => p.context == context);
            return rslt.ToList();
        }
    }
}
