using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags the map camera: a drag on this object (the map's ground) pans the camera over the ground
/// plane, and on release the camera glides on with the last drag speed, slowing down. Disabled, it
/// takes no drags and stops gliding.
/// </summary>
public class DragableCamera : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform cameraTransform;
    public CameraLimits cameraLimits;
    public float unitsPerPixel = 0.02f;
    public float damping = 4f;

    [HideInInspector]
    public Vector3 speed;

    private bool dragging;

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        speed = Vector3.zero;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var move = new Vector3(-eventData.delta.x, 0f, -eventData.delta.y) * unitsPerPixel;
        cameraTransform.position += move;
        speed = move / Time.deltaTime;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
    }

    public void OnDisable()
    {
        dragging = false;
        speed = Vector3.zero;
    }

    void Update()
    {
        if (dragging)
        {
            return;
        }
        cameraTransform.position += speed * Time.deltaTime;
        speed = Vector3.Lerp(speed, Vector3.zero, damping * Time.deltaTime);
    }
}

/// <summary>
/// Keeps the camera inside a box, after anything has moved it in the frame.
/// </summary>
public class CameraLimits : MonoBehaviour
{
    public Vector3 min = new Vector3(-10f, 0f, -10f);
    public Vector3 max = new Vector3(10f, 20f, 10f);

    public void LateUpdate()
    {
        transform.position = Vector3.Max(min, Vector3.Min(max, transform.position));
    }
}
