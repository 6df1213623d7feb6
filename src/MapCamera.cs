/*
 * Moves the map camera with a DOTween tween and keeps at most one move running. MoveToTarget works
 * out the camera position that centres a world point, and Move clamps that position to the
 * draggable camera's limits before moving there.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MapCamera : MonoBehaviour
{
	private Tween moveTween;

	public DragableCamera dragableCamera;

	public void MoveToTarget(Vector3 _position, float _time, float _distance, Ease easeType = Ease.InOutQuad, Action _onComplete = null)
	{

		var plane = new Plane(Vector3.up, _position);
		var ray = new Ray(transform.position, transform.forward);
		float distance;
		plane.Raycast(ray, out distance);

		// Shifting the camera by the target minus the point where its view ray hits the horizontal
		// plane through the target centres the target without changing the view angle.
		var newPosition = transform.position + (_position - ray.GetPoint(distance));

		// A negative _distance keeps the current distance. Otherwise the camera slides along its
		// forward axis, so a current distance of 20 and a wanted distance of 12 move it 8 forward.
		if (_distance >= 0f)
		{
			var newDistance = (ray.GetPoint(distance) - transform.position).magnitude;
			newPosition += transform.forward * (newDistance - _distance);
		}

		Move(newPosition, _time, easeType, _onComplete);
	}

	public void Move(Vector3 _position, float _time, Ease easeType = Ease.InOutQuad, Action _onComplete = null)
	{
		// The camera is placed at the target briefly so the limits component can adjust it, then
		// the adjusted value is read and the original position restored.
		if (dragableCamera.cameraLimits != null)
		{
			var pos = transform.position;
			transform.position = _position;
			dragableCamera.cameraLimits.LateUpdate();
			_position = transform.position;
			transform.position = pos;
		}

		if (moveTween != null)
		{
			// Kill(true) completes the previous tween, so its completion callback still runs.
			moveTween.Kill(true);
			moveTween = null;
		}

		dragableCamera.speed = Vector3.zero;

		if (_time > 0f)
		{
			TweenParams tweenParams = new TweenParams();
			tweenParams.SetEase(easeType);
			tweenParams.OnComplete(() =>
			{
				moveTween = null;
				_onComplete.SafeInvoke();
			});
			moveTween = transform.DOMove(_position, _time, false).SetAs(tweenParams);
		}
		else
		{
			transform.position = _position;
			_onComplete.SafeInvoke();
		}
	}
}
