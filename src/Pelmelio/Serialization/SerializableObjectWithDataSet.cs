/*
 * Base for serializers whose objects belong to a prefab set. When a set is given, the comparison
 * object is fetched lazily from the prefab with the saved id, and ids are prefab ids in that set.
 * Without a set, the id is the game object's name.
 */
using Pelmelio.Core.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Pelmelio.Serialization
{
	public class SerializableObjectWithDataSet : SerializableObject
	{
		protected BaseSet dataSet;
		
		public SerializableObjectWithDataSet() { }

		public SerializableObjectWithDataSet(object objectToCompare) : base(objectToCompare) { }
		
		public SerializableObjectWithDataSet(BaseSet dataSet)
		{
			this.dataSet = dataSet;
		}
		
		/// <summary>
		/// The lookup runs only while nothing is cached and both a set and a non-empty id exist.
		/// After a hit, the result stays cached in objectToCompare.
		/// </summary>
		protected override object GetObjectToCompare()
		{
			if (objectToCompare == null && dataSet != null && !string.IsNullOrEmpty(id))
			{
				Transform prefab = dataSet.GetPrefab(id);

				if (prefab != null)
				{
					objectToCompare = prefab.GetComponent(serializedType);
				}
			}
			
			return objectToCompare;
		}

		protected override string SerializeId(object obj)
		{
			string idObject = null;

			MonoBehaviour originalObject = obj as MonoBehaviour;
			
			if (dataSet != null)
			{
				idObject = dataSet.GetPrefabId(originalObject.gameObject);
			}
			else
			{
				idObject = originalObject.gameObject.name;
			}

			return idObject;
		}
		
	}
}
