/*
 * Starts a timer on each press and raises the static OnAnyLongPressFinished for this object once
 * pressTime seconds pass; releasing, dragging or disabling the object stops that timer first, so
 * only an unbroken hold fires the event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raises OnAnyLongPressFinished when the object is held for pressTime seconds without dragging.
/// </summary>
public class UILongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public static event Action<UILongPress> OnAnyLongPressFinished;

    public float pressTime = 0.8f;

    private Coroutine pressing;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Stops a timer still running, so a second press restarts the count instead of leaving two
        // timers that would each fire.
        Cancel();
        pressing = StartCoroutine(Press());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Cancel();
    }

    public void OnDrag(PointerEventData eventData)
    {
        Cancel();
    }

    void OnDisable()
    {
        Cancel();
    }

    private IEnumerator Press()
    {
        yield return new WaitForSeconds(pressTime);
        pressing = null;
        OnAnyLongPressFinished.SafeInvoke(this);
    }

    private void Cancel()
    {
        if (pressing != null)
        {
            StopCoroutine(pressing);
            pressing = null;
        }
    }
}
