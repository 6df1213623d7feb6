/*
 * Keeps a list of popups, where the last added is the one meant to be shown, and a frontPopup
 * currently on screen. Show appends a popup and calls ShowFront. If another popup is in front and
 * not shown over, ShowFront hides it first, and the hide's callback calls ShowFront again. Done
 * removes a popup and hides it for destruction. The background animates in when the first popup
 * arrives and out when a hide starts with the list empty. Instance is found in the scene, never
 * created.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Events;
using System;

public class PopupManager : MonoBehaviour
{
	public event Action<Popup> OnPopupShow;
	public event Action<Popup> OnPopupHide;

	public PopupBG bg;
	public Popup frontPopup { get; private set; }

	private TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> bgTween;
	private static PopupManager instance;
	private List<Popup> popups = new List<Popup>();
	private Dictionary<Popup, Action> pendingHideCallbacks = new Dictionary<Popup, Action>();

	public bool IsShowingPopups
	{
		get
		{
			return popups.Count > 0;
		}
	}

	public static PopupManager Instance
	{
		get
		{
			if (instance == null)
			{
				// Returns null after logging when the scene has no manager.
				instance = FindObjectOfType<PopupManager>();
				if (instance == null)
				{
					Debug.LogError("[PopUpManager] Manager not found");
				}
			}
			return instance;
		}
	}

	public void OnDestroy()
	{
		instance = null;
	}

	public void Show(Popup _popUp, bool _showOverPrevious = false)
	{
		if (popups.Count == 0)
		{
			bg.gameObject.SetActive(true);
			bg.DoAfterAnimation("PopupBGIn", 1f, () =>
			{

			});
		}

		// Reset to inactive and Hidden so ShowFront's state check lets it animate in.
		_popUp.gameObject.SetActive(false);
		_popUp.state = Popup.State.Hidden;

		popups.Add(_popUp);
		ShowFront(_showOverPrevious);
	}

	private void ShowFront(bool _showOverPrevious)
	{
		// Nothing happens when the last popup is already in front.
		if (popups.Count > 0 && frontPopup != popups[popups.Count - 1])
		{
			// Example: A in front, Show(B): A is hidden first and its callback shows B, while A
			// stays in the list. When B is Done, A's state is Hidden, so the next ShowFront shows
			// A again. With _showOverPrevious, B shows at once and A stays visible behind it.
			if (frontPopup == null || _showOverPrevious)
			{
				frontPopup = popups[popups.Count - 1];

				if ((frontPopup.state == Popup.State.AnimatingOut && !frontPopup.destroyAfterAnim) || (frontPopup.state == Popup.State.Hidden))
				{
					frontPopup.gameObject.SetActive(true);
					frontPopup.state = Popup.State.AnimatingIn;
					OnPopupShow.SafeInvoke(frontPopup);

					Popup shownPopup = frontPopup;
					shownPopup.AnimateIn(() =>
						{
							// Skips Idle if a hide began before the show finished.
							if (shownPopup.state == Popup.State.AnimatingIn)
							{
								shownPopup.state = Popup.State.Idle;
							}
						});
				}
			}
			else
			{
				Hide(frontPopup, () =>
					{

					});
			}
		}
	}

	/// <summary>
	/// A second call while the popup is already animating out starts no second animation: the
	/// destroy flag accumulates and its callback runs when the running one ends.
	/// </summary>
	private void Hide(Popup _popup, Action _onDone, bool _destroy = false)
	{
		// OR-ing keeps an earlier destroy request from being lost.
		_popup.destroyAfterAnim |= _destroy;

		//hide background if its the last!
		if (popups.Count == 0)
		{
			bg.DoAfterAnimation("PopupBGIn", -1f, () =>
				{
					bg.gameObject.SetActive(false);
				});
		}

		if (_popup.state == Popup.State.AnimatingOut)
		{
			Action pending;
			pendingHideCallbacks.TryGetValue(_popup, out pending);
			// Delegate combining adds this callback to any already waiting.
			pendingHideCallbacks[_popup] = pending + _onDone;
		}
		else
		{
			_popup.state = Popup.State.AnimatingOut;

			_popup.AnimateOut(() =>
				{
					_popup.state = Popup.State.Hidden;

					if (_popup.destroyAfterAnim)
					{
						Destroy(_popup.gameObject);
					}
					else
					{
						_popup.gameObject.SetActive(false);
					}

					// Clears frontPopup only when this popup was the one in front.
					if (frontPopup == _popup)
					{
						frontPopup = null;
					}

					OnPopupHide.SafeInvoke(_popup);
					_onDone.SafeInvoke();

					Action pendingDone;
					if (pendingHideCallbacks.TryGetValue(_popup, out pendingDone))
					{
						pendingHideCallbacks.Remove(_popup);
						pendingDone.SafeInvoke();
					}

					//show last popup anyway. Using this not to 
					//create empty space on the list;
					ShowFront(false);
				});
		}
	}

	public void Done(Popup _popup, Action _onDone)
	{
		// Removed before hiding so the background check sees the list empty and the closing
		// ShowFront picks the next popup.
		popups.Remove(_popup);
		Hide(_popup, _onDone, true);
	}

	public static Popup CreatePopupFromName(string name)
	{
		// Loads the prefab from "Popups/<name>" under Resources.
		GameObject prefab = Resources.Load("Popups/" + name) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("[FrozenPopups] Popup not found for key: " + name);
			return null;
		}

		return CreatePopupFromPrefab(prefab);
	}

	public static Popup CreatePopupFromPrefab(GameObject _prefabGO)
	{	
		// The prefab's root must carry a Popup; the instance is parented to the manager.
		Popup popup = Instantiate(_prefabGO, Instance.transform).GetComponent<Popup>();
		popup.transform.localPosition = Vector3.zero;
		popup.transform.localScale = Vector3.one;
		// Drops the "(Clone)" suffix Unity appends to instantiated names.
		popup.gameObject.name = _prefabGO.name;

		return popup;
	}
}
