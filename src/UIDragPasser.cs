using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Passes the drags that start on its object on to the handler, so that dragging over a button
/// still moves the map's camera.
/// </summary>
public class UIDragPasser : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public DragableCamera handler;

    public void OnBeginDrag(PointerEventData _eventData)
    {
        handler.OnBeginDrag(_eventData);
    }

    public void OnDrag(PointerEventData _eventData)
    {
        handler.OnDrag(_eventData);
    }

    public void OnEndDrag(PointerEventData _eventData)
    {
        handler.OnEndDrag(_eventData);
    }
}
