using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The dialog's background, over the whole screen: it tells of every press on it.
/// </summary>
public class DialogBG : MonoBehaviour, IPointerDownHandler
{
    public event Action onPointerDown;

    public void OnPointerDown(PointerEventData _eventData)
    {
        onPointerDown.SafeInvoke();
    }
}
