/*
 * Moves a character over the navigation mesh using a NavMeshAgent driven by a coroutine. Awake
 * sets up the agent, a kinematic rigidbody and a trigger capsule sized from the agent. MoveTo
 * snaps the target onto the mesh, computes a path and starts Walk, which follows the path, crosses
 * off-mesh links by hand, turns to face the movement and finally tweens to the requested rotation.
 * StopWalking ends a walk, raises OnStopWalking and runs the stored callback, so any new move or
 * warp finishes the old one first.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class MeshWalker : MonoBehaviour
{
	public event System.Action<float> OnStartWalking;
	public event System.Action OnStopWalking;

	public NavMeshAgent NavAgent { get; private set; }

	public bool IsWalking { get { return walkCoroutine != null; } }
	private Coroutine walkCoroutine;
	private System.Action onComplete;
	/// <summary>
	/// The agent speed from Awake, used as the default speed and as the base of the ratio passed to
	/// OnStartWalking.
	/// </summary>
	private float cachedSpeed;

	void Awake()
	{
		NavAgent = GetComponent<NavMeshAgent>();
		// Rotation is handled by Walk and off-mesh links by TraverseOffMeshLink, not by the agent.
		NavAgent.updateRotation = false;
		NavAgent.autoTraverseOffMeshLink = false;
		NavAgent.stoppingDistance = 0.2f;
		cachedSpeed = NavAgent.speed;
		GetComponent<Rigidbody>().isKinematic = true;
		var collider = GetComponent<CapsuleCollider>();
		// The radius is 20% larger than the agent's, so 0.5 gives 0.6, and the centre sits at half
		// height so the capsule rests on the ground.
		collider.radius = NavAgent.radius * 1.2f;
		collider.height = NavAgent.height;
		collider.center = Vector3.up * collider.height / 2f;
		collider.isTrigger = true;

		gameObject.layer = LayerMask.NameToLayer("Character");
	}

	void OnDestroy()
	{
		DOTween.Kill(this);
	}

	public void SetPosition(Transform _pivot)
	{
		SetPositionAndRotation(_pivot.position, _pivot.rotation);
	}

	public void SetPositionAndRotation(Vector3 _position, Quaternion _rotation)
	{
		StopWalking();

		transform.rotation = _rotation;

		// If the warp fails, the error is logged and the transform is set directly.
		if (!NavAgent.Warp(_position))
		{
			Debug.LogError(string.Format("{0} can not be warped at position {1}", gameObject.name, _position));
			transform.position = _position;
		}
	}

	public void MoveTo(Transform _pivot, Action _onComplete)
	{
		MoveTo(_pivot.position, _pivot.rotation, _onComplete);
	}

	public void MoveTo(Vector3 _position, Quaternion _rotation, Action _onComplete)
	{
		MoveTo(_position, _rotation, cachedSpeed, _onComplete);
	}

	public void MoveTo(Vector3 _position, Quaternion _rotation, float _speed, Action _onComplete)
	{
		NavAgent.speed = _speed;

		StopWalking();

		bool success = false;

		NavMeshHit hit;
		// Mathf.Infinity accepts the nearest mesh point at any distance.
		if (NavMesh.SamplePosition(_position, out hit, Mathf.Infinity, NavAgent.areaMask))
		{
			_position = hit.position;

			var path = new NavMeshPath();
			if (NavAgent.CalculatePath(_position, path))
			{
				success = true;
				walkCoroutine = StartCoroutine(Walk(path, _rotation, _onComplete));
				// onComplete is stored after StartCoroutine, which is safe because Walk yields a
				// frame before it can reach StopWalking.
				this.onComplete = _onComplete;
			}
		}

		// If the move fails, the character is placed at the target, which may already be the
		// sampled point, and the callback runs at once.
		if (!success)
		{
			Debug.LogError(string.Format("{0} can not navegate from {2} to {1}", gameObject.name, _position, this.transform.position));
			this.transform.SetPositionAndRotation(_position, _rotation);
			_onComplete.SafeInvoke();
		}
	}

	public void StopWalking()
	{
		if (IsWalking)
		{
			OnStopWalking.SafeInvoke();

			StopCoroutine(walkCoroutine);
			DOTween.Kill(this);
			// State is reset before the callback runs, so a callback that starts a new MoveTo
			// begins from a stopped walker.
			var _onComplete = onComplete;
			onComplete = null;
			walkCoroutine = null;
			NavAgent.isStopped = true;
			NavAgent.updateRotation = false;

		
			_onComplete.SafeInvoke();
		}
	}

	IEnumerator Walk(NavMeshPath _path, Quaternion _rotation, Action _onComplete)
	{
		NavAgent.SetPath(_path);
		NavAgent.isStopped = false;

		yield return null;

		// Raised one frame after the path is set, with the speed relative to the cached default,
		// so 3 over 2 gives 1.5.
		OnStartWalking.SafeInvoke(NavAgent.speed / cachedSpeed);

		while (true)
		{
			if (NavAgent.isOnOffMeshLink)
			{
				NavAgent.updateRotation = false;
				yield return StartCoroutine(TraverseOffMeshLink());
			}

			if (NavAgent.remainingDistance <= NavAgent.stoppingDistance)
			{
				NavAgent.updateRotation = false;

				bool rotating = true;

				float t = 0f;
				var rot = transform.rotation;
				// The final turn lasts angle/200 seconds, so 90 degrees takes 0.45 s, and the
				// tween targets this so StopWalking and OnDestroy can kill it.
				DOTween.To(() => { return t; }, (float v) => { t = v; }, 1f, Quaternion.Angle(rot, _rotation) / 200f)
					.SetTarget(this)
					.OnUpdate(() =>
					{
						transform.rotation = Quaternion.Lerp(rot, _rotation, t);
					})
					.OnComplete(() =>
					{
						rotating = false;
					});

				yield return new WaitUntil(() => { return !rotating; });

				break;
			}
			else
			{
				var previousPos = transform.position;
				yield return null;
				var currentPos = transform.position;

				if (currentPos != previousPos)
				{
					var forward = currentPos - previousPos;
					forward.y = 0f;

					// Each frame turns 20% toward the horizontal direction of movement, and
					// changes of 0.5 degrees or less are skipped.
					var rot = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(forward), 0.2f);
					if (Quaternion.Angle(rot, transform.rotation) > 0.5f)
					{
						transform.rotation = rot;
					}
				}
			}
		}

		StopWalking();
	}

	IEnumerator TraverseOffMeshLink()
	{
		var data = NavAgent.currentOffMeshLinkData;
		// baseOffset is added so the end height matches the transform's height above the mesh.
		var endPos = data.endPos + Vector3.up * NavAgent.baseOffset;

		// MoveTowards lands exactly on endPos, which ends the loop, and speed is in units per
		// second.
		while (NavAgent.transform.position != endPos)
		{
			NavAgent.transform.position = Vector3.MoveTowards(NavAgent.transform.position, endPos, NavAgent.speed * Time.deltaTime);
			yield return null;
		}

		NavAgent.CompleteOffMeshLink();
	}
}
