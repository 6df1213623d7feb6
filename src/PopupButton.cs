/*
 * Forwards a press and release on a popup's child to the parent Popup's OnPopupPanelButtonClick
 * with this button's id, and raises the static OnAnyPopupButtonClick. A release is ignored if a
 * drag happened since the press, if the popup isn't idle or is in the background, or if the Button
 * isn't interactable. A positive feedbackDelay defers the notification and blocks repeats until it
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class PopupButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public static event Action<PopupButton> OnAnyPopupButtonClick;

	public string id;
	public float feedbackDelay;
	public bool mute;
	private bool ignoreClick;
	public bool animated = true;

	private Button button;
	private bool waitingDelay;

	[ListSoundEventsAttribute]
	public string soundEventClick = SoundEvents.UI_BUTTON_CLICK;

	public Popup Popup
	{
		get
		{
			return popup;
		}
	}
	private Popup popup;

	void Start ()
	{
		if (string.IsNullOrEmpty(id))
		{
			// The id falls back to the object's name.
			id = gameObject.name;
		}

		button = GetComponent<Button>();
		// OnPointerUp uses this without a null check, so the button must sit under a Popup.
		popup = GetComponentInParent<Popup>();

		if (button != null && animated)
		{
			gameObject.AddComponent<UIButtonClickScale>();	
		}

		if (id.Equals("close"))
		{
			// The "close" id always uses the close sound, overriding the inspector value.
			soundEventClick = SoundEvents.UI_BUTTON_CLOSE;
		}
	}
	
	public void OnPointerDown (PointerEventData eventData)
	{
		ignoreClick = false;
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		if (popup.state == global::Popup.State.Idle && !popup.InBackground && !ignoreClick)
		{
			if (button == null || button.interactable)
			{
				// Stops a second release from queuing another delayed notification.
				if (!waitingDelay)
				{
					Action notify = () =>
					{
						if (!mute)
						{
							SoundManager.Instance.PlaySound(soundEventClick);
						}

						popup.OnPopupPanelButtonClick(id);
						OnAnyPopupButtonClick.SafeInvoke(this);
					};

					if (feedbackDelay > 0f)
					{
						waitingDelay = true;
						this.DoAfterSeconds(feedbackDelay, () =>
						{
							waitingDelay = false;
							notify();
						});
					}
					else
					{
						notify();
					}
				}
			}
		}
	}
	
	public void OnDrag (PointerEventData eventData)
	{
		// Any drag cancels the click until the next press resets it.
		ignoreClick = true;
	}
}
