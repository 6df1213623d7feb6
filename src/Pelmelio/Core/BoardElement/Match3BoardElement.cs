/*
 * A Unity component for one board element that tracks its health, owner, lock count and destroy
 * state, and turns damage into either a full destroy or a survivable hit. Destroy checks
 * CanBeDestroyed, retains the element for itself and records the source. PreDestroy or PreHit then
 * gates ElementDestroy or ElementHit, which raise start events, take a StabilityChecker lock and
 * let the View animate before EndDestroy or EndHit run callbacks, release ownership and drop that
 * lock. InitComponent wires movement, view and score. Lock and Unlock keep a counter registered
 * with LockChecker that turns matching off while held.
 */
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Utils;
using System;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	public class Match3BoardElement : MonoBehaviour
	{
		/// <summary>
		/// Board element that was created
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementCreated;
		/// <summary>
		/// Trigerred when any element is being triggered for destroy
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementPreDestroyed;
		/// <summary>
		/// Trigerred when any element is being triggered for destruction by normal hit
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementPreHitted;
		/// <summary>
		/// These three cancellation events and the pre-detached event fire only through the public
		/// Raise methods below, which this class never calls itself.
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementPreDetached;
		public static event Action<Match3BoardElement> OnAnyElementDestroyCancelled;
		public static event Action<Match3BoardElement> OnAnyElementHitCancelled;
		public static event Action<Match3BoardElement> OnAnyElementDetachedCancelled;

		/// <summary>
		/// Any element that has been destroyed
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementDestroyed;
		/// <summary>
		/// Any element that has been detached
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementDetached;
		/// <summary>
		/// Any element that has been hitted
		/// </summary>
		public static event Action<Match3BoardElement> OnAnyElementHitted;
		/// <summary>
		/// Raised by ElementDestroy after the stability lock is taken and before the view starts
		/// its destroy animation.
		/// </summary>
		public static event Action<Match3BoardElement> OnStartElementDestroy;
		/// <summary>
		/// Any element that has been destroyed
		/// </summary>
		public static event Action<Match3BoardElement> OnEndElementDestroy;
		/// <summary>
		/// Raised by ElementHit once the element is marked as destroying, before the view plays its
		/// hit.
		/// </summary>
		public static event Action<Match3BoardElement> OnStartElementHit;
		/// <summary>
		/// Any element that has been hitted
		/// </summary>
		public static event Action<Match3BoardElement> OnEndElementHit;
		/// <summary>
		/// Fires only through RaiseOnStartElementDetach.
		/// </summary>
		public static event Action<Match3BoardElement> OnStartElementDetach;
		/// <summary>
		/// Fires from the IsSelected setter with the new value, even when the value did not change.
		/// </summary>
		public static event Action<Match3BoardElement, bool> OnAnyElementSelected;
		/// <summary>
		/// This element was destroyed
		/// </summary>
#pragma warning disable 0067
		protected event Action OnElementDestroyedCallback;
		protected event Action OnElementHittedCallback;
		protected event Action OnElementDetachedCallback;
#pragma warning restore 0067
		/// <summary>
		/// OnElementLocked and OnElementUnlocked fire only when the lock counter moves between zero
		/// and non-zero, not on every Lock or Unlock call.
		/// </summary>
		public event Action OnElementLocked;
		public event Action OnElementUnlocked;
		/// <summary>
		/// Fires at the end of both EndDestroy and EndHit, so it is also raised after a hit the
		/// element survives.
		/// </summary>
		public event Action OnDestroyed;

		/// <summary>
		/// if the View has already attached to this element
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// Makes OnDestroy raise OnAnyElementDestroyed at most once for this element.
		/// </summary>
		protected bool wasOnAnyElementDestroyedRaised = false;
		[NonSerialized]
		public Collider cachedCollider;
		[HideInInspector]
		public bool activeForMatch = true;
		[HideInInspector]
		public object owner;
		[HideInInspector]
		public object sourceDestroy;
		[HideInInspector]
		public object lastSourceDestroy;

		[SerializeField]
		protected int health = 1;
		public bool LockInitialHealth = false;
		[SerializeField]
		private bool isDestructible = true;
		[AssetPath.Attribute(typeof(GameObject))]
		public string viewPrefab;

		public View view;
		public Move movement;
		public Sound sound;
		public Score score;

		public GameObject destroyEffectPrefab;
		protected bool isSelected;
		[SerializeField]
		protected int isLocked = 0;
		private bool isDestroying;
		private BoardData boardData;
		public BoardData Board
		{
			get => boardData;
			set => boardData = value;
		}
		public int Health
		{
			get => health;
			set => health = value;
		}
		/// <summary>
		/// Setting IsDestroying also sets activeForMatch to the opposite value. EndHit keeps
		/// matching disabled after setting IsDestroying to false while a lock is still held.
		/// </summary>
		public bool IsDestroying
		{
			get => isDestroying;
			set
			{
				activeForMatch = !value;
				isDestroying = value;
			}
		}
		public bool IsDestructible
		{
			get => isDestructible;
			set => isDestructible = value;
		}
		public bool Initialized
		{
			get => initialized;
			set => initialized = value;
		}
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			protected set
			{
				isSelected = value;
				RaiseOnAnyElementSelected(isSelected);
			}
		}
		public bool IsLocked => isLocked > 0;

		private BoardCoord boardPosition;
		public bool isDestructibleWithNearbyMatches = false;
		public bool CheckColorOnNearbyMatches = false;

		public BoardCoord BoardPosition
		{
			get => boardPosition;
			set => boardPosition = value;
		}

		public bool DestroyedByMatch
		{
			get
			{
				return lastSourceDestroy != null && lastSourceDestroy is MatchRuleBase;
			}
		}

		public virtual void Awake()
		{
			cachedCollider = GetComponent<Collider>();
		}

		public virtual void OnDestroy()
		{
			// Skipped when the flag is already set, so listeners get one notice even if this runs
			// again.
			if (OnAnyElementDestroyed != null && !wasOnAnyElementDestroyedRaised)
			{
				wasOnAnyElementDestroyedRaised = true;
				OnAnyElementDestroyed(this);
			}
			RemoveComponents();
			// Lock cleanup is skipped when no valid StabilityChecker exists, for example while the
			// scene is being torn down.
			if (Singleton<StabilityChecker>.IsInstanceValid)
			{
				Singleton<StabilityChecker>.Instance.CleanLocksForObject(this);
			}
		}

		public virtual void InitComponent(bool forceInit = false)
		{
			// Runs once per element unless forceInit is true, which also re-initialises the
			// movement, view and score with forceInit.
			if (!Initialized || forceInit)
			{
				Singleton<LockChecker>.Preload();
				Initialized = true;
				if (movement == null)
					movement = gameObject.GetComponent<Move>();
				if (view == null)
					view = gameObject.GetComponentInChildren<View>(true);
				// The view prefab is loaded by path only when no child View exists; the loaded
				// asset has its local position zeroed and is instantiated as a child, so the copy
				// sits at the element's origin.
				if (view == null && viewPrefab != null)
				{
					GameObject viewPrefabObj = AssetPath.Load<GameObject>(viewPrefab);
					if (viewPrefabObj != null)
					{
						viewPrefabObj.transform.localPosition = Vector3.zero;
						view = Instantiate(viewPrefabObj, transform).GetComponent<View>();
					}
				}
				if (movement != null)
					movement.Init(this, forceInit);
				if (view != null)
					view.Init(this, forceInit);
				if (score == null)
					score = gameObject.GetComponent<Score>();
				if (score != null)
					score.Init(this, forceInit);

				// Raised on every pass through this block, including forced re-initialisations.
				RaiseOnAnyElementCreated();
			}
		}
		public virtual void Select(bool select, bool autoSelect = false)
		{
			IsSelected = select;
		}

		public virtual void Retain(object owner, bool forceRetain = false)
		{
			if (this.owner == null || forceRetain)
			{
				this.owner = owner;
			}
		}

		public virtual void Release()
		{
			owner = null;
		}

		public virtual void Lock()
		{
			// Only the transition from unlocked to locked turns matching off and raises
			// OnElementLocked; each call still registers with LockChecker.
			bool wasLocked = IsLocked;
			Singleton<LockChecker>.Instance.RegisterLock(this);
			isLocked++;
			if (!wasLocked && IsLocked)
			{
				activeForMatch = false;
				if (OnElementLocked != null)
					OnElementLocked();
			}
		}

		public virtual void Unlock()
		{
			bool wasLocked = IsLocked;
			Singleton<LockChecker>.Instance.UnregisterLock(this);
			// Extra Unlock calls leave the counter at zero instead of going negative.
			isLocked--;
			if (isLocked < 0)
				isLocked = 0;
			if (wasLocked && !IsLocked)
			{
				activeForMatch = true;
				if (OnElementUnlocked != null)
					OnElementUnlocked();
			}
		}
		public void SetBoardPosition(int row, int column)
		{
			boardPosition.row = row;
			boardPosition.col = column;
		}
		public virtual bool HasPendingAction()
		{
			// True while destroying, owned by anyone (including itself during Destroy) or locked.
			return IsDestroying || owner != null || IsLocked;
		}

		/// <summary>
		/// Base versions always allow the action; an override returning false makes Destroy release
		/// the element and clear sourceDestroy.
		/// </summary>
		protected virtual bool PreDestroy()
		{
			bool result = true;
			return result;
		}

		protected virtual bool PreHit()
		{
			bool result = true;
			return result;
		}
		public virtual void Destroy(object source, bool forceDestroy = false, bool useEffect = true, Action onFinishHit = null)
		{
			// Applies one point of damage.
			Destroy(1, source, forceDestroy, useEffect, onFinishHit);
		}
		public virtual void Destroy(int damage, object source, bool forceDestroy = false, bool useEffect = true, Action onFinishHit = null)
		{
			if (!CanBeDestroyed(source))
				return;
			if (IsDestroying)
			{
				Debug.LogError("trying to destroy a tile what is being destroing for: " + sourceDestroy);
				return;
			}
			// Owner becomes the element itself, so other sources fail CanBeDestroyed until
			// Release; if an owner is already set, Retain leaves it unchanged.
			Retain(this);
			sourceDestroy = source;
			lastSourceDestroy = sourceDestroy;
			// With health 1 and damage 1 the result is 0, so the destroy path runs; with health 3
			// and damage 1 the result is 2, so the hit path leaves health 2. A non-destructible
			// element without forceDestroy takes neither path and is released.
			if ((IsDestructible || forceDestroy) && (!IsDestroying && Health - damage <= 0))
			{
				if (PreDestroy())
				{
					DamageElement(damage);
					ElementDestroy(useEffect, onFinishHit);
				}
				else
				{
					Release();
					sourceDestroy = null;
				}
			}
			else if ((IsDestructible || forceDestroy) && (!IsDestroying))
			{

				if (PreHit())
				{
					DamageElement(damage);
					ElementHit(useEffect, onFinishHit);
				}
				else
				{
					Release();
					sourceDestroy = null;
				}
			}
			else
			{
				Release();
				sourceDestroy = null;
			}
		}

		public virtual void DamageElement(int damage)
		{
			Health -= damage;
			if (Health <= 0)
				Health = 0;
		}

		protected virtual void ElementDestroy(bool useEffect, Action onFinishDestroy = null)
		{
			// Marking destroying also disables matching for the rest of the animation.
			IsDestroying = true;
			// Paired with DecreaseLock in EndDestroy, which keeps the board unstable until the
			// view finishes.
			Singleton<StabilityChecker>.Instance.IncreaseLock(this);
			RaiseOnStartElementDestroy();

			// The stored callback replaces any earlier one instead of being added to it.
			// EndDestroy calls onFinishDestroy once, through this stored callback, and skips
			// the direct call when both are the same.
			LinkElementDestroyedCallbacks(onFinishDestroy);

			if (destroyEffectPrefab != null && useEffect)
			{
				AbstractDestroyElementEffect destroyEffect = InstanceDestructionEffect(this);
				// The effect plays with an empty callback, so EndDestroy waits only for the view,
				// not for the effect.
				PlayDestructionEffect(destroyEffect, () => { });
			}

			// Without a view, EndDestroy runs at once within this call.
			if (view != null)
				view.DestroyView(sourceDestroy, useEffect, (BoardElementComponent element) => { EndDestroy(onFinishDestroy); });
			else
				EndDestroy(onFinishDestroy);
		}
		protected void LinkElementDestroyedCallbacks(Action onFinishDestroy = null)
		{
			if (onFinishDestroy != null)
				OnElementDestroyedCallback = onFinishDestroy;
		}

		/// <summary>
		/// Instance the destroy effect to be played on the element destruction.
		/// </summary>
		protected virtual AbstractDestroyElementEffect InstanceDestructionEffect(Match3BoardElement elementPosition)
		{
			// The effect instance comes from the current board's provider and is moved to the
			// element's position.
			AbstractDestroyElementEffect particleSpawned = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetDestroyEffect(destroyEffectPrefab);
			var tempTransform = particleSpawned.transform;
			tempTransform.position = elementPosition.transform.position;
			return particleSpawned;
		}

		protected virtual void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, Action endCallback)
		{
			destructionInstance.Init(null);
			destructionInstance.Execute(this, (effect) =>
			{
				if (endCallback != null)
					endCallback();
			});
		}

		protected virtual void ElementHit(bool useEffect, Action onFinishHit = null)
		{
			Singleton<StabilityChecker>.Instance.IncreaseLock(this);
			// Marking destroying during a hit blocks further Destroy calls and matching until
			// EndHit resets it.
			IsDestroying = true;
			RaiseOnStartElementHit();

			if (view != null)
				view.Hit(sourceDestroy, useEffect, (element) => { EndHit(onFinishHit); });
			else
				EndHit(onFinishHit);
		}
		protected virtual void RemoveComponents()
		{
		}
		protected virtual void EndDestroy(Action onFinishDestroy = null)
		{
			// Score is added only on the destroy path; EndHit adds none.
			if (score != null)
				score.AddScore();

			// Released before any callback runs, so callbacks see the element without an owner.
			Release();

			if (onFinishDestroy != null && onFinishDestroy != OnElementDestroyedCallback)
				onFinishDestroy();
			if (OnElementDestroyedCallback != null)
				OnElementDestroyedCallback();
			if (OnEndElementDestroy != null)
				OnEndElementDestroy(this);
			sourceDestroy = null;
			// RemoveComponents is a hook for subclasses and also runs again from OnDestroy.
			RemoveComponents();
			Singleton<StabilityChecker>.Instance.DecreaseLock(this);
			if (OnDestroyed != null)
				OnDestroyed();
		}
		protected virtual void EndHit(Action onFinishHit = null)
		{
			// Setting IsDestroying to false turns matching back on, so it is switched off again
			// when a lock is still held.
			IsDestroying = false;
			if (IsLocked)
				activeForMatch = false;
			sourceDestroy = null;
			Release();

			if (onFinishHit != null)
				onFinishHit();
			if (OnEndElementHit != null)
				OnEndElementHit(this);
			// Matches the IncreaseLock taken in ElementHit.
			Singleton<StabilityChecker>.Instance.DecreaseLock(this);
			if (OnDestroyed != null)
				OnDestroyed();
		}
		public virtual bool CanBeDestroyed(object source = null)
		{
			// With owner X, a request from X passes and one from Y fails; an unowned element
			// accepts any source while no destroy is in progress.
			return !IsDestroying && (owner == null || owner == source) && sourceDestroy == null;
		}

		public virtual void ElementAffectedBy(AbstractDestroyElementEffect effect)
		{ }

		public virtual void RaiseOnElementPreHitted()
		{
			if (OnAnyElementPreHitted != null)
				OnAnyElementPreHitted(this);
		}

		public virtual void RaiseOnElementPreDestroyed()
		{
			if (OnAnyElementPreDestroyed != null)
				OnAnyElementPreDestroyed(this);
		}

		public virtual void RaiseOnElementPreDetached()
		{
			if (OnAnyElementPreDetached != null)
				OnAnyElementPreDetached(this);
		}

		public virtual void RaiseOnElementDestroyCancelled()
		{
			if (OnAnyElementDestroyCancelled != null)
				OnAnyElementDestroyCancelled(this);
		}

		public virtual void RaiseOnElementDetachedCancelled()
		{
			if (OnAnyElementDetachedCancelled != null)
				OnAnyElementDetachedCancelled(this);
		}

		public virtual void RaiseOnElementHitCancelled()
		{
			if (OnAnyElementHitCancelled != null)
				OnAnyElementHitCancelled(this);
		}

		public virtual void RaiseOnAnyElementCreated()
		{
			if (OnAnyElementCreated != null)
				OnAnyElementCreated(this);
		}

		public virtual void RaiseOnStartElementDestroy()
		{
			if (OnStartElementDestroy != null)
				OnStartElementDestroy(this);
		}

		public virtual void RaiseOnStartElementHit()
		{
			if (OnStartElementHit != null)
				OnStartElementHit(this);
		}

		public virtual void RaiseOnStartElementDetach()
		{
			if (OnStartElementDetach != null)
				OnStartElementDetach(this);
		}

		public virtual void RaiseOnAnyElementSelected(bool selected)
		{
			if (OnAnyElementSelected != null)
				OnAnyElementSelected(this, selected);
		}
	}
}
