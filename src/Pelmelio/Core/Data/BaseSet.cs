/*
 * Asset holding an array of prefab transforms and finding them by GameObject name, by instance id,
 * or by a derived id string. The Instantiate methods look up a prefab, clone it, fetch the T
 * component and give the clone the prefab's name. Every lookup returns null when the array is
 * empty, and the first match wins when names repeat.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelmelio.Core.Data {
	[System.Serializable]
	public class BaseSet : ScriptableObject 
	{
		[SerializeField]
		public Transform[] prefabs = new Transform[0];

		public T InstantiatePrefab<T>(string name) where T : MonoBehaviour 
		{
			Transform prefabTransform = GetPrefab(name);

			T instancedPrefab = null;

			// If the clone has no T component the result stays null and the renaming is skipped.
			if( prefabTransform != null )
				instancedPrefab = Instantiate(prefabTransform.gameObject).GetComponent<T>();

			// Unity names clones with a "(Clone)" suffix; copying the prefab's name removes it, so
			// later name lookups still match.
			if(instancedPrefab != null)
				instancedPrefab.gameObject.name = prefabTransform.gameObject.name;

			return instancedPrefab;
		}

		public T InstantiatePrefabById<T>(string id) where T : MonoBehaviour 
		{
			Transform prefabTransform = GetPrefabById(id);

			T instancedPrefab = null;

			if( prefabTransform != null )
				instancedPrefab = Instantiate(prefabTransform.gameObject).GetComponent<T>();

			if(instancedPrefab != null)
				instancedPrefab.gameObject.name = prefabTransform.gameObject.name;

			return instancedPrefab;
		}

		public T InstantiatePrefab<T>(int instanceId) where T : MonoBehaviour 
		{
			Transform prefabTransform = GetPrefab(instanceId);

			T instancedPrefab = null;

			if( prefabTransform != null )
				instancedPrefab = Instantiate(prefabTransform.gameObject).GetComponent<T>();

			if(instancedPrefab != null)
				instancedPrefab.gameObject.name = prefabTransform.gameObject.name;

			return instancedPrefab;
		}

		/// <summary>
		/// Same search as GetPrefabByName.
		/// </summary>
		public Transform GetPrefab(string name ) 
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;
			
			Transform t = prefabs.FirstOrDefault(x => x != null && x.gameObject.name == name);
			return t;
		}

		public Transform GetPrefabById(string id )
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;

			// With the default GetPrefabId, each prefab finds itself by name, so an id equals the
			// prefab's name.
			Transform t = prefabs.FirstOrDefault(x => x != null && GetPrefabId(x.gameObject) == id);
			return t;
		}

		public Transform GetPrefabByName(string name )
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;

			Transform t = prefabs.FirstOrDefault(x => x != null && x.gameObject.name == name);
			return t;
		}

		/// <summary>
		/// Returns null, not an empty list, when the array is empty. Prefabs without a T component
		/// are skipped.
		/// </summary>
		public List<T> GetAllPrefabs<T>() where T : MonoBehaviour
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;

			List<T> res = new List<T>();

			for (int i = 0; i < prefabs.Length; i++)
			{
				if (prefabs[i] == null)
					continue;

				T elem = prefabs[i].GetComponent<T>();
				if (elem  == null)
					continue;

				res.Add(elem);
			}

			return res;
		}

		public List<string> GetAllNames()
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;
			
			List<string> res = new List<string>();

			for (int i = 0; i < prefabs.Length; i++)
				if (prefabs[i] != null)
					res.Add(prefabs[i].gameObject.name);

			return res;
		}

		public T GetPrefabByName<T>(string name) where T : MonoBehaviour 
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;

			Transform t = prefabs.FirstOrDefault(x => x != null && x.gameObject.name == name);
				
			if (t == null)
				return null;

			return t.GetComponent<T>();
		}

		public Transform GetPrefab(int instanceId) 
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;

			Transform t = prefabs.FirstOrDefault(x => x != null && x.gameObject.GetInstanceID() == instanceId);
			return t;
		}

		/// <summary>
		/// Returns 0 when no prefab has that name.
		/// </summary>
		public int GetPrefabInstanceId(string name)
		{
			Transform t = GetPrefab(name);

			if (t == null)
				return 0;

			return t.gameObject.GetInstanceID();
		}

		/// <summary>
		/// Tries the GameObject's name first, then the type name of its first MonoBehaviour.
		/// Example: a scene object renamed "Bomb_3" whose first component is BombTile matches a
		/// prefab whose first MonoBehaviour is BombTile and returns that prefab's name. Returns null
		/// when neither matches.
		/// </summary>
		public virtual string GetPrefabId(GameObject gameObject)
		{
			if (prefabs == null || prefabs.Length == 0)
				return null;
			
			string prefabId = null;

			// Check with the game object name

			string idToSearch = gameObject.name;
			Transform t = prefabs.FirstOrDefault(x => x != null && x.gameObject.name == idToSearch);

			if (t != null)
			{
				prefabId = idToSearch;
			}
			else
			{
				// Check with the attached script name

				MonoBehaviour script = gameObject.GetComponent<MonoBehaviour>();
				idToSearch = script != null ? script.GetType ().Name : null;
				t = idToSearch == null ? null : prefabs.FirstOrDefault(x => x != null && x.GetComponent<MonoBehaviour>() != null && (x.GetComponent<MonoBehaviour>()).GetType ().Name == idToSearch);

				if (t != null)
				{
					prefabId = t.gameObject.name;
				}
			}

			return prefabId;
		}
	}
}
