/*
 * Provides a single instance of a component type, found in the scene or created when needed. Each
 * T gets its own set of static fields, because statics of a generic class are kept per constructed
 * type. Instance looks in the scene, then for a Resources prefab, then builds a new GameObject;
 * IsInstanceValid only checks and never creates. OnDestroy clears the cached instance, and
 * OnApplicationQuit blocks any later lookup.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pelmelio.Core.Utils
{
	/// <summary>
	/// Base class giving access to the single instance of a component,
	/// finding it in the scene or creating it when needed.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[DisallowMultipleComponent]
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;
		private static bool disallowToCreate = false;
		private static object _lock = new object();
		public Action OnBeforeApplicationQuit;  

		/// <summary>
		/// Starts far below any Time.time, so the first existence check always searches.
		/// </summary>
		private static float lastTimeExistenceCheck = -99999;
		private static bool exist = false;

		public static bool IsInstanceValid
		{
			get
			{
				lock (_lock)
				{
					// make sure create nothing on quit - atomic
					if (disallowToCreate)
					{
						return false;
					}

					return _instance != null || ExistObjectOfThisType();
				}
			}
		}

		private static bool ExistObjectOfThisType()
		{
			// Time.time stays fixed within a frame, so repeated calls in one frame reuse the
			// cached search result.
			if (lastTimeExistenceCheck < Time.time)
			{
				lastTimeExistenceCheck = Time.time;
				exist = (FindObjectOfType(typeof (T)) != null);
			}

			return exist;
		}

		public static bool AppIsQuitting
		{
			get
			{
				lock (_lock)
				{
					return disallowToCreate;
				} 
			} 
		}

		public static M GetInstance<M>() where M : T
		{
			// Returns null when the instance is not an M.
			return Instance as M;
		}

		public static T Instance
		{			
			get
			{
				lock (_lock)
				{
					if (disallowToCreate)
					{
						Debug.LogWarning(string.Format("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(T)));
						return null;
					}

					if (_instance == null)
					{
						_instance = (T)FindObjectOfType(typeof(T));

						Object[] objs = FindObjectsOfType(typeof(T));

						// If the scene holds more than one object of T, this throws instead of
						// picking one.
						if (objs.Length > 1)
						{ 
							throw new InvalidOperationException($"[Singleton] {typeof(T).Name}  Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it.");
						}

						if (_instance == null)
						{

                            GameObject singleton = null;
                            // Looks for a prefab at Singleton/ plus the type name, e.g.
                            // Singleton/Foo for a T named Foo. Without one, an empty GameObject
                            // gets T added.
                            var pbSing = Resources.Load($"Singleton/{typeof(T).Name}") as GameObject;

                            if (pbSing != null )
                            {
                                singleton = Instantiate(pbSing) as GameObject;
                            }
                            else
                            {
                                singleton = new GameObject();
                                singleton.AddComponent<T>();
                            }

                            singleton.name = typeof(T).Name;
							_instance = singleton.GetComponent<T>();
						}
					}

					return _instance;
				}
			}
		}

		protected virtual void OnDestroy()
		{
			lock (_lock)
			{
				// Clearing the field lets the next Instance call find or create a fresh object.
				_instance = null;
			}
		}

		protected virtual void OnApplicationQuit()
		{
			if (OnBeforeApplicationQuit != null)
			{
				OnBeforeApplicationQuit();
			}

			lock (_lock)
			{
				// Set after the callback, so the callback can still use Instance. Afterwards
				// Instance returns null and IsInstanceValid returns false.
				disallowToCreate = true;
			}
		}
	}
}
