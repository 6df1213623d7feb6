using System.Collections.Generic;

namespace Pelmelio.Core.Data
{
	/// <summary>The kind of value a PropertyData holds.</summary>
	public enum PropertyType
	{
		NONE = -1,
		BOOL,
		STRING,
		INTEGER,
		FLOAT,
		ENUM
	}

	/// <summary>Where a PropertyData comes from: set by a designer, or read from a tile by the tooling.</summary>
	public enum PropertyContext
	{
		USER_DEFINED = 0,
		AUTO_GENERADED
	}

	/// <summary>A tile's editable properties, for the spawn-rule tooling.</summary>
	public interface IRuleEntryProperties
	{
		List<PropertyData> GetProperties();
	}
}
