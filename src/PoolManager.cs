/*
 * Creates one manager object on first access, with an inactive "Disabled Pivot" child. It keeps
 * one Pool per prefab, keyed by the prefab reference. The static Get methods register a prefab on
 * first use and fetch an element placed at the given position and rotation. Pool size and empty
 * policy come from the prefab's Poolable, or 0 and CREATE_NEW when it has none.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	private static PoolManager instance;
	public static PoolManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("Pool Manager").AddComponent<PoolManager>();
				instance.disabledGO = new GameObject("Disabled Pivot");
				// Kept inactive so instances parented under it while being built are not active.
				instance.disabledGO.SetActive(false);
				instance.disabledGO.transform.parent = instance.transform;
			}
			return instance;
		}
	}

	public GameObject disabledGO { get; private set; }
	
	private Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
	
	void OnDestroy()
	{
		// Clears the static reference so the next access builds a new manager.
		instance = null;
	}
	
	public Pool Register(GameObject prefab)
	{
		Poolable poolable = prefab.GetComponent<Poolable>();

		Pool newPool = new GameObject("Pool " + prefab.name).AddComponent<Pool>();

		if (poolable == null)
		{
			// Size 0 means the pool starts empty and creates instances on demand.
			newPool.Init (prefab, 0, Poolable.ACTION_WHEN_EMPTY.CREATE_NEW);
		}
		else
		{
			newPool.Init(prefab, poolable.poolSize, poolable.actionWhenEmpty);
		}

		// Dictionary.Add throws on a prefab that is already registered; GetPool checks first.
		pools.Add(prefab, newPool);

		newPool.transform.parent = transform;

		return newPool;
	}

	public Pool GetPool(GameObject prefab, bool registerIfNotYetRegistered = true)
	{
		if (pools.ContainsKey(prefab)) 
		{
			return pools[prefab];
		}
		else if (registerIfNotYetRegistered)
		{
			return Register(prefab);
		}
		return null;
	}

	public static GameObject Get(GameObject _prefab, Vector3 _position = default(Vector3), Quaternion _rotation = default(Quaternion))
	{
		// Registers the prefab on first use. An all-zero default rotation is treated as the
		// identity.
		if (_rotation.Equals(default(Quaternion))) _rotation = Quaternion.identity;
		Poolable p = PoolManager.Instance.GetPool(_prefab).GetElement(_position, _rotation);
		// Unity's object truth test gives null when the pool returned nothing, e.g. under
		// RETURN_NULL.
		return p ? p.gameObject : null;
	}

	public static T Get<T>(GameObject _prefab, Vector3 _position = default(Vector3), Quaternion _rotation = default(Quaternion)) where T : Component
	{
		if (_rotation.Equals(default(Quaternion))) _rotation = Quaternion.identity;
		Poolable p = PoolManager.Instance.GetPool(_prefab).GetElement(_position, _rotation);
		// Returns null when the element lacks a T component.
		return p ? p.GetComponent<T>() : null;
	}

}
