/*
 * Each enabled instance locks the shared isNight counter and unlocks it when disabled.
 */
using UnityEngine;

public class NightEvents : MonoBehaviour
{
	void OnEnable()
	{
		isNight.Lock();
	}

	void OnDisable()
	{
		isNight.Unlock(false);
	}

	public static Match3Engine.LockCounter isNight = new Match3Engine.LockCounter();
}
