using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An image the player drags with a finger: it follows the finger and tells when a drag begins and
/// ends. While disabled it takes no drags.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIDraggableImage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public event Action<UIDraggableImage, PointerEventData> OnImageDragBegin;
    public event Action<UIDraggableImage, PointerEventData> OnImageDragEnd;

    public Image image
    {
        get { return GetComponent<Image>(); }
    }

    public void OnBeginDrag(PointerEventData _eventData)
    {
        OnImageDragBegin.SafeInvoke(this, _eventData);
    }

    public void OnDrag(PointerEventData _eventData)
    {
        transform.position += (Vector3)_eventData.delta;
    }

    public void OnEndDrag(PointerEventData _eventData)
    {
        OnImageDragEnd.SafeInvoke(this, _eventData);
    }
}
