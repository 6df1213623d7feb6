/*
 * Map state used while a sequence plays. Enter hides the main UI and locks camera input, and Exit
 * unlocks the camera and sets every off-mesh link's activated flag to false.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class MapFSMStateSequence : FSM.State
{
	OffMeshLink[] meshesLinks;
	public override void Enter()
	{
		base.Enter();
		SceneSingleton<MapFSM>.Instance.mainUI.SetActive(false);
		SceneSingleton<MapFSM>.Instance.cameraInputLock.Lock();
	}

	public override void Exit()
	{
		base.Exit();

		ActivateMeshesLinks(false);
		SceneSingleton<MapFSM>.Instance.cameraInputLock.Unlock(false);
	}

	private void ActivateMeshesLinks(bool _activate)
	{
		// The links are searched for once, on the first call, and reused afterwards.
		if (meshesLinks == null)
		{
			meshesLinks = GameObject.FindObjectsOfType<OffMeshLink>();
		}

		foreach (var meshesLink in meshesLinks)
		{
			meshesLink.activated = _activate;
		}
	}
}
