/*
 * Holds instances of one prefab in a linked list ordered from least to most recently handed out.
 * Init pre-creates _maxSize inactive instances. GetElement walks from the front to the first
 * element whose IsAvailable is true, activates it and moves it to the back. When none is free it
 * follows actionWhenEmpty.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool : MonoBehaviour
{
	public LinkedList<Poolable> pooledElements;
	
	private GameObject prefab;
	private Poolable.ACTION_WHEN_EMPTY actionWhenEmpty;

	
	public void Init(GameObject _prefab, int _maxSize, Poolable.ACTION_WHEN_EMPTY _actionWhenEmpty)
	{
		prefab = _prefab;
		actionWhenEmpty = _actionWhenEmpty;

		pooledElements = new LinkedList<Poolable>();

		for (int i = 0; i < _maxSize; i++)
		{
			AddNewInstance();
		}		
	}

	private Poolable AddNewInstance()
	{
		// Created under the inactive pivot so the copy stays inactive in the hierarchy, and is
		// switched off itself before moving under this pool.
		GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity, PoolManager.Instance.disabledGO.transform);
		
		go.gameObject.SetActive(false);
		Poolable poolable = go.GetComponent<Poolable>();
		if (poolable == null)
		{
			// Prefabs without a Poolable get one, which counts as free when inactive.
			poolable = go.AddComponent<Poolable>();
		}
		pooledElements.AddLast(poolable);
		
		go.transform.SetParent(transform);
		
		return poolable;
	}
	
	
	//************************
	// Initializable
	public delegate void InitFunc(Poolable _element);
	
	/// <summary>
	/// Runs the callback on the elements present now, not on ones CREATE_NEW adds later.
	/// </summary>
	public void Initialize(InitFunc _initMethod)
	{
		foreach (Poolable element in pooledElements)
		{
			_initMethod(element);
		}
	}
	
	
	//************************
	// GetElement
	public Poolable GetElement()
	{
		Poolable element = null;
		
		// Search available elements
		{
			var iterator = pooledElements.First;
			while (iterator != null)
			{
				var value = iterator;
				// The walk advances before any removal so dropping a destroyed entry doesn't lose
				// its place.
				iterator = value.Next;
				
				if (value.Value == null)
				{
					Debug.LogWarning("Null element on pool");
					pooledElements.Remove(value);
				}
				else if (value.Value.IsAvailable())
				{
					element = value.Value;
					break;
				}
			}
		}
		
		// Nothing available? act as configured
		if (element == null)
		{
			switch (actionWhenEmpty)
			{
				// The front is the least recently handed out, so it is reused even while still
				// active.
				case Poolable.ACTION_WHEN_EMPTY.RETURN_OLDEST: element = pooledElements.First != null ? pooledElements.First.Value : null; break;
				// Grows the pool with no upper limit.
				case Poolable.ACTION_WHEN_EMPTY.CREATE_NEW: element = AddNewInstance(); break;
				case Poolable.ACTION_WHEN_EMPTY.RETURN_NULL: break;
			}
		}
		
		// Return the element
		if (element != null)
		{
			element.gameObject.SetActive(true);
			// Moving to the back keeps the front as the oldest hand-out for RETURN_OLDEST.
			pooledElements.Remove(element);
			pooledElements.AddLast(element);
		}
		
		return element;
	}
	
	public Poolable GetElement(Vector3 _position, Quaternion _rotation)
	{
		Poolable poolAble = GetElement();
		if (poolAble != null)
		{
			poolAble.transform.position = _position;
			poolAble.transform.rotation = _rotation;
		}
		return poolAble;
	}

	public Poolable GetElement(Vector3 _position)
	{
		Poolable poolAble = GetElement();
		if (poolAble != null)
		{
			poolAble.transform.position = _position;
		}
		return poolAble;
	}
}
