/*
 * Shared base for tile input, a Singleton that receives drag and tap gestures from the recognizers
 * on the same object. Input is switched off by deactivating the whole GameObject. OnDisable and
 * OnEnable then remove and re-add the gesture handlers, and a lock counter makes nested
 * disable/enable pairs balance. Subclasses implement the gesture handlers and use the raise
 * helpers to publish what was recognized.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelmelio.Core.Input
{
    public abstract class AbstractTileInput : Singleton<AbstractTileInput>
    {
        /// <summary>
        /// Lets outside code judge a selected tile, its target and the move direction, returning
        /// whether the move may go ahead.
        /// </summary>
        public delegate bool InputFilterDelegate(DefaultTile selectedTile, DefaultTile destinationTile, TileMoveDirection moveDirection);

        public InputFilterDelegate InputFilter;

        protected Match3BoardGameLogic boardGameLogic;

        public DragRecognizer dragRecognizer;
        public TapRecognizer tapRecognizer;

        public static event System.Action<TapGesture> OnTapGestureRecognized;

        public static event System.Action<bool> OnInputStateChanged;

        public static event System.Action<AbstractTileInput> OnGestureRecognized;

        /// <summary>
        /// Number of outstanding DisableInput calls. Input comes back only when every one has been
        /// matched by EnableInput.
        /// </summary>
        protected int inputDisableLock;

        /// <summary>
        /// Non-zero while any caller has drag turned off. Subclasses read it to decide whether drag
        /// applies.
        /// </summary>
        protected int dragLock;

        /// <summary>
        /// The argument is used as a layer index, not as a mask. Layer 8 maps to bit 256, which is
        /// cleared from the ignore mask to allow hits on that layer, or set to block them.
        /// </summary>
        public void SetInputCollisionLayers(int layerMask, bool enable)
        {
            Debug.Log("Layer: " + LayerMask.LayerToName(layerMask) + " - Enable: " + enable);
            if (enable)
            {
                GetComponent<ScreenRaycaster>().IgnoreLayerMask = GetComponent<ScreenRaycaster>().IgnoreLayerMask & ~(1 << layerMask);
                Debug.Log("1. " + GetComponent<ScreenRaycaster>().IgnoreLayerMask);
            }
            else
            {
                GetComponent<ScreenRaycaster>().IgnoreLayerMask = GetComponent<ScreenRaycaster>().IgnoreLayerMask | 1 << layerMask;
                Debug.Log("2. " + GetComponent<ScreenRaycaster>().IgnoreLayerMask);
            }
        }

        /// <summary>
        /// The state-changed event fires only when the object was active, so repeated disables
        /// notify once. For example, two DisableInput calls need two EnableInput calls before input
        /// returns.
        /// </summary>
        public void DisableInput()
        {
            this.inputDisableLock++;
            if (this.inputDisableLock > 0)
            {
                if (this.gameObject.activeInHierarchy && OnInputStateChanged != null)
                {
                    OnInputStateChanged(false);
                }
                this.gameObject.SetActive(false);
            }
        }

        public void EnableInput()
        {
            // Clamped at zero so that extra EnableInput calls cannot bank credit against later
            // disables.
            this.inputDisableLock--;
            if (this.inputDisableLock <= 0)
            {
                this.inputDisableLock = 0;
                // Reactivates and notifies only on the transition from inactive, so an enable
                // while input is already on raises no event.
                if (!this.gameObject.activeInHierarchy)
                {
                    if (OnInputStateChanged != null)
                    {
                        OnInputStateChanged(true);
                    }
                    this.gameObject.SetActive(true);
                }
            }
        }

        public bool IsEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public void DeactivateDrag()
        {
            this.dragLock++;
        }

        /// <summary>
        /// Never drops below zero, so an unmatched ActivateDrag has no effect.
        /// </summary>
        public void ActivateDrag()
        {
            if (dragLock > 0)
            {
                this.dragLock--;
            }
        }
        public void RaiseOnTapGestureRecognized(TapGesture eventData)
        {
            if (OnTapGestureRecognized != null)
            {
                OnTapGestureRecognized(eventData);
            }
        }

        public void RaiseOnGestureRecognized(AbstractTileInput eventData)
        {
            if (OnGestureRecognized != null)
            {
                OnGestureRecognized(eventData);
            }
        }

        public abstract void OnDragGesture(DragGesture eventData);
        public abstract void OnTapGesture(TapGesture eventData);

        /// <summary>
        /// Null checks cover destruction before Awake has found the recognizers.
        /// </summary>
        private void OnDestroy()
        {
            if (dragRecognizer != null)
            {
                this.dragRecognizer.OnGesture -= OnDragGesture;
            }
            if (tapRecognizer != null)
            {
                this.tapRecognizer.OnGesture -= this.OnTapGesture;
            }
        }

        /// <summary>
        /// Awake runs before the first OnEnable, so the recognizers are in place when the handlers
        /// are attached.
        /// </summary>
        private void Awake()
        {
            dragRecognizer = GetComponent<DragRecognizer>();
            tapRecognizer = GetComponent<TapRecognizer>();
        }

        private void OnEnable()
        {
            this.dragRecognizer.OnGesture += this.OnDragGesture;
            this.tapRecognizer.OnGesture += this.OnTapGesture;
        }

        private void OnDisable()
        {
            this.dragRecognizer.OnGesture -= this.OnDragGesture;
            this.tapRecognizer.OnGesture -= this.OnTapGesture;
        }

        /// <summary>
        /// Cached in Start so that subclasses can reach the game logic from gesture handlers.
        /// </summary>
        private void Start()
        {
            boardGameLogic = Match3BoardGameLogic.Instance;
        }
    }
}
