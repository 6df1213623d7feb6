using UnityEngine;

public class Poolable : MonoBehaviour
{
	public enum ACTION_WHEN_EMPTY
	{
		RETURN_NULL = 0,
		RETURN_OLDEST,
		CREATE_NEW,
	}
	
	public ACTION_WHEN_EMPTY actionWhenEmpty = ACTION_WHEN_EMPTY.CREATE_NEW;
	
	// Check if the element is available, that it's inactive
	public virtual bool IsAvailable()
	{
		return !gameObject.activeSelf;
	}

	/// <summary>
	/// Number of instances created when the pool is registered.
	/// </summary>
	public int poolSize;

}
