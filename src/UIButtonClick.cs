/*
 * Turns pointer input into click events. The id falls back to the object's name, a drag between
 * pointer down and up cancels the click, and pointer up notifies the static onAnyButtonClick and
 * then the instance onClick, after feedbackDelay if one is set. A sound plays unless mute is set.
 * HasZeroSubscribers reports whether the global event has listeners other than the analytics one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public string id;

	public static event Action<string, UIButtonClick> onAnyButtonClick;

	public event Action<string, UIButtonClick> onClick;

	[ListSoundEventsAttribute] public string soundEventClick = SoundEvents.UI_BUTTON_CLICK;

	public bool animated = true;
	public bool mute = false;

	public float feedbackDelay = 0.0f;

	private bool waitingDelay = false;

	private bool ignoreClick = false;

	private Button button;

	// Use this for initialization
	void Start()
	{
		if (string.IsNullOrEmpty(id))
		{
			// The default id is taken in Start, so listeners get the object's name when none is
			// set.
			id = gameObject.name;
		}

		button = GetComponent<Button>();

		if (button != null && animated)
		{
			// A scale effect is added only to objects that also carry a Button.
			gameObject.AddComponent<UIButtonClickScale>();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		ignoreClick = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// OnDrag sets ignoreClick and OnPointerDown clears it; while a delayed notify is pending,
		// further pointer ups are dropped.
		if (!ignoreClick && !waitingDelay)
		{
			// Objects without a Button are always clickable.
			if (button == null || button.interactable)
			{
				Action notify = () => {
					onAnyButtonClick.SafeInvoke(id, this);
					onClick.SafeInvoke(id, this);
				};

				if (feedbackDelay > 0.0f)
				{
					waitingDelay = true;
					// waitingDelay stays true until the delayed call runs; e.g. with a 0.3 s
					// delay, presses within that time do nothing.
					this.DoAfterSeconds(feedbackDelay, ()=>
					{ 
						waitingDelay = false;
						notify();
					});
				}
				else
				{
					notify();
				}

				// The sound plays at once, even when the notify is delayed.
				if (!mute)
				{
					SoundManager.Instance.PlaySound(soundEventClick);					
				}
			}
		}
	}

	public void OnDrag(PointerEventData data)
	{
		ignoreClick = true;
	}

	public static bool HasZeroSubscribers()
	{
		bool zeroSubscribers =
			onAnyButtonClick == null ||
			onAnyButtonClick.GetInvocationList().Length == 0;

		if (!zeroSubscribers && onAnyButtonClick.GetInvocationList().Length != 0)
		{
			zeroSubscribers = true;
			// Returns true only when every listener's target is an AnalyticsUIEventsListener; a
			// static handler has a null target, so it counts as a real subscriber.
			foreach (var il in onAnyButtonClick.GetInvocationList())
			{
				// The AnalyticsEventsListener is a listener that tracks all the button press, this is no way corresponding to a real subscriber
				if (!(il.Target as AnalyticsUIEventsListener))
				{
					zeroSubscribers = false;
					break;
				}
			}
		}
		return zeroSubscribers;
	}
}
