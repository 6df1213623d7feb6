/*
 * Base class for parts attached to a board element, which ties each part to its owning element and
 * to that element's view.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Events;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pelmelio.Core.BoardComponent
{
    public class BoardElementComponent: MonoBehaviour
    {
        public object owner;
        public View ownerView;

        protected bool initialized;
        public bool IsActive;

        protected virtual void Awake () {}

        protected virtual void OnDestroy () {}

        protected virtual void Start () 
        {
            if (owner == null)
            {
                // Falls back to the nearest Match3BoardElement up the hierarchy when Init has not
                // set an owner.
                owner = gameObject.GetComponentInParent<Match3BoardElement> ();
            }
        }

        public virtual void Init (object element = null, bool forceInit = false) 
        {
            // Runs once, and later calls change nothing unless forceInit is true. The view is read
            // only when the element is a Match3BoardElement; otherwise it is left null.
            if (!initialized || forceInit)
            {
                owner = element;
                ownerView = (element as Match3BoardElement)?.view;
                IsActive = true;
                initialized = true;
            }
        }

        public virtual void Enable (bool enable) 
        {
            gameObject.SetActive (enable);
        }

        public virtual void RemoveComponent ()
        {
            
        }

    }
}
