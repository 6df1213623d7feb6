using System.Collections.Generic;

namespace Pelmelio.Serialization
{
	/// <summary>A record of a runtime object: Serialize reads the object into it, Deserialize writes it back.</summary>
	public interface ISerializableObject
	{
		void Serialize(object obj);
		void Deserialize(object obj);
	}

	/// <summary>A record a level editor shows and edits as a list of properties.</summary>
	public interface IEditorProperties
	{
		List<PropertyData> GetEditorProperties();
		void SetFromEditorProperties(List<PropertyData> properties);
	}
}
