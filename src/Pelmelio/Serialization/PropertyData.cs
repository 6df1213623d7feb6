/*
 * Plain data types describing one editable property, or a list of them, for the editor property
 * lists built by the serializer classes.
 */
using System;
using System.Collections.Generic;

namespace Pelmelio.Serialization
{
	public class PropertiesData
	{
		public List<PropertyData> properties;
	}

	public class PropertyData
	{
		/// <summary>
		/// NONE is -1, so the numbered values start with BOOL at 0.
		/// </summary>
		public enum PropertyType { NONE = -1, BOOL, STRING, INTEGER, FLOAT, ENUM, LIST, PROPERTIES }

		public const string GROUP_CORE = "Core";

		public string Group;
		public string Name;
		public object RawValue;
		public PropertyType ValueType;
		public bool UseRange;
		public object MinRawValue;
		public object MaxRawValue;
		public bool CanBeDeleted;
		public bool IsHidden;

		public PropertiesData DefaultListValue;
		public string EnumTypeName;
	}
}
