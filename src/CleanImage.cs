/*
 * Turns pointer input on a UI image into drag positions scaled by the image size, and follows one
 * pointer at a time. A press claims the pointer and reports its first position. Drags from that
 * pointer report more positions. A release without a drag, or the end of a drag, frees the pointer
 * and raises onDragEnd.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CleanImage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Id of the pointer that owns the image, or null when free. Other pointers are ignored until
	/// the owner lets go.
	/// </summary>
	private int? currentPointerId;

	public event Action<Vector3> onDrag;
	public event Action onDragEnd;

	public void OnBeginDrag (PointerEventData eventData)
	{
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if(!currentPointerId.HasValue)
		{
			currentPointerId = eventData.pointerId;
			OnDrag(eventData);
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		// A release during a drag is skipped here because the event system also sends OnEndDrag
		// for it, which ends the gesture.
		if(currentPointerId == eventData.pointerId && !eventData.dragging)
		{
			OnEndDrag(eventData);
		}
	}

	public void OnDrag (PointerEventData eventData)
	{
		if(currentPointerId == eventData.pointerId)
		{
			// The screen point is taken into the image's local space and divided by its size. With
			// a centred pivot the rect spans about -0.5..0.5; for example, local x 50 on a
			// 200-wide rect gives 0.25.
			Vector3 pos = transform.InverseTransformPoint(MapFSM.Instance.uiCamera.ScreenToWorldPoint(eventData.position));
			RectTransform rt = transform as RectTransform;
			pos.x /= rt.sizeDelta.x;
			pos.y /= rt.sizeDelta.y;
			pos.z = 0;
			onDrag.SafeInvoke(pos);
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if(currentPointerId == eventData.pointerId)
		{
			currentPointerId = null;
			onDragEnd.SafeInvoke();
		}
	}
}
