/*
 * Keeps a UI rectangle laid over a world object's on-screen bounds and turns input on it into
 * dialog actions. Each LateUpdate projects the target's bounds from the camera that renders it
 * into this canvas's camera, resizes the rect to the result and raises OnSelectorAdjusted. A
 * pointer-up without a drag raises onClick. Pointer-down and drag events go to the target through
 * SendMessage, and drags also go to a DragableCamera when one is enabled. Setting Target shows the
 * selector only when a target is given.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogManagerSelector : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IBeginDragHandler,
                                     IDragHandler, IEndDragHandler {
    Camera cam;

    RectTransform selectableZone;

    public GameObject target;

    public GameObject tutorialArrow;

    public bool recursiveBounds = true;

    public GameObject Target {
        set {
            target = value;
            gameObject.SetActive(target != null);
        }
        get { return target; }
    }

    public event Action<PointerEventData> onClick;

    public event Action OnSelectorAdjusted;

    [HideInInspector]
    public bool ignoreClicks = false;

    /// <summary>
    /// Set when a drag begins so the pointer-up that ends it is not counted as a click; reset on
    /// each pointer-down.
    /// </summary>
    bool dragDone = false;

    void OnDisable() {
        if (dragablecamera != null) {
            dragablecamera.OnDisable();
        }
    }

    void Start() {
        Canvas myCanvas = gameObject.GetComponentInParent<Canvas>();
        cam = myCanvas.worldCamera;
        selectableZone = gameObject.GetComponent<RectTransform>();
        dragablecamera = GameObject.FindObjectOfType<DragableCamera>();
    }

    void LateUpdate() {
        if (target == null)
            return;

        Bounds totalBounds = target.GetBounds(recursiveBounds);
        Camera camToUse = FindCamera(target, totalBounds);

        // Each of the eight corners of the world bounds is passed through the target camera's
        // viewport into a world point of the canvas camera. Their minimum and maximum give an
        // axis-aligned box in canvas space.
        Vector3[] mineBoundsPos = new Vector3[8] {
            new Vector3(totalBounds.min.x, totalBounds.min.y, totalBounds.min.z),
            new Vector3(totalBounds.min.x, totalBounds.min.y, totalBounds.max.z),
            new Vector3(totalBounds.min.x, totalBounds.max.y, totalBounds.min.z),
            new Vector3(totalBounds.min.x, totalBounds.max.y, totalBounds.max.z),
            new Vector3(totalBounds.max.x, totalBounds.min.y, totalBounds.min.z),
            new Vector3(totalBounds.max.x, totalBounds.min.y, totalBounds.max.z),
            new Vector3(totalBounds.max.x, totalBounds.max.y, totalBounds.min.z),
            new Vector3(totalBounds.max.x, totalBounds.max.y, totalBounds.max.z),
        };

        Vector3 newBoundsMinWorldPos = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
        Vector3 newBoundsMaxWorldPos = new Vector3(Mathf.NegativeInfinity, Mathf.NegativeInfinity,
                                                   Mathf.NegativeInfinity);
        for (int i = 0; i < mineBoundsPos.Length; ++i) {
            mineBoundsPos[i] = camToUse.WorldToViewportPoint(mineBoundsPos[i]);
            mineBoundsPos[i] = cam.ViewportToWorldPoint(mineBoundsPos[i]);

            newBoundsMinWorldPos = Vector3.Min(newBoundsMinWorldPos, mineBoundsPos[i]);
            newBoundsMaxWorldPos = Vector3.Max(newBoundsMaxWorldPos, mineBoundsPos[i]);
        }

        totalBounds.SetMinMax(newBoundsMinWorldPos, newBoundsMaxWorldPos);

        // The rect is placed at the box's lower corner, and sizeDelta is divided by lossyScale to
        // turn world size into local units. A box 2 units wide under a scale of 0.01 gives a width
        // of 200.
        Vector3 newPos = totalBounds.center - totalBounds.size * 0.5f;
        newPos.z = selectableZone.transform.position.z;

        selectableZone.sizeDelta = totalBounds.size;
        selectableZone.sizeDelta = new Vector2(selectableZone.sizeDelta.x / selectableZone.transform.lossyScale.x,
                                               selectableZone.sizeDelta.y / selectableZone.transform.lossyScale.y);

        selectableZone.transform.position = newPos;

        OnSelectorAdjusted.SafeInvoke();
    }

    /// <summary>
    /// Among cameras whose culling mask includes the object's layer, the first one found is taken.
    /// A later one replaces it when the bounds centre lies inside its viewport, so the last such
    /// camera wins. Returns null when no camera draws the layer.
    /// </summary>
    Camera FindCamera(GameObject _go, Bounds _bounds) {
        Camera res = null;

        Camera[] cams = GameObject.FindObjectsOfType<Camera>();
        foreach (var cam in cams) {
            if ((cam.cullingMask & 1 << _go.layer) != 0) {
                if (res == null) {
                    res = cam;
                }
                else {
                    Vector3 camSpacePos = cam.WorldToViewportPoint(_bounds.center);
                    if (camSpacePos.x >= 0 && camSpacePos.x <= 1 && camSpacePos.y >= 0 && camSpacePos.y <= 1) {
                        res = cam;
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Draws the unprojected world bounds in the editor, always recursive whatever recursiveBounds
    /// says.
    /// </summary>
    void OnDrawGizmos() {
        if (target != null) {
            //Bounds
            Bounds totalBounds = target.GetBounds(true);
            Gizmos.DrawWireCube(totalBounds.center, totalBounds.size);
        }
    }

    private DragableCamera dragablecamera;

    /// <summary>
    /// A click counts only when clicks are not ignored and no drag has happened since the last
    /// pointer-down.
    /// </summary>
    public void OnPointerUp(PointerEventData _eventData) {
        if (!ignoreClicks && !dragDone) {
            onClick.SafeInvoke(_eventData);
        }
    }

    public void OnPointerDown(PointerEventData _eventData) {
        dragDone = false;
        Target.SendMessage("OnPointerDown", _eventData, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Marks the gesture as a drag and hands it to an enabled DragableCamera before the target
    /// receives it.
    /// </summary>
    public void OnBeginDrag(PointerEventData _eventData) {
        dragDone = true;
        if (dragablecamera != null && dragablecamera.enabled) {
            dragablecamera.OnBeginDrag(_eventData);
        }
        Target.SendMessage("OnBeginDrag", _eventData, SendMessageOptions.DontRequireReceiver);
    }

    public void OnDrag(PointerEventData eventData) {
        if (dragablecamera != null && dragablecamera.enabled) {
            dragablecamera.OnDrag(eventData);
        }
        Target.SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
    }


    /// <summary>
    /// The end of a drag goes only to the camera, not to the target.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        if (dragablecamera != null && dragablecamera.enabled) {
            dragablecamera.OnEndDrag(eventData);
        }
    }
}
