/*
 * Base for board effects that destroy elements, tying each effect's lifetime to the game logic's
 * CanWinLoseGame counter and the effects controller. Execute raises that counter, lets the
 * subclass collect affected elements and registers the effect. RaiseOnEffectEnd unregisters it,
 * fires the finish callback and destroys the object after delayToDestroyEffect; OnDestroy then
 * lowers the counter. Init must run before the affected lists are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public abstract class AbstractDestroyElementEffect : MonoBehaviour
    {
        public string effectSound;
        public float delayToDestroyEffect;
        public float destroyDuration = 0.3f;
        public int affectedRatio = 1;
        public int expansiveRatio;

        public Action<AbstractDestroyElementEffect> OnFinishEffect;
        public Action<AbstractDestroyElementEffect> OnStartEffect;

        public View view;
        public Match3BoardElement BoardElement;

        [HideInInspector]
        public List<Match3BoardElement> AffectedElements;

        [HideInInspector]
        public List<Match3BoardElement> NeigbourElements;

        protected bool initialized = false;

        public virtual void Init(List<DefaultTile> tilesList = null)
        {
            // The guard makes Init idempotent: the lists and the view are set up only once per
            // instance.
            if (!initialized)
            {
                AffectedElements = new List<Match3BoardElement>();
                NeigbourElements = new List<Match3BoardElement>();
                InitView();
                initialized = true;
            }
        }

        public virtual void InitView()
        {
            // Falls back to a View found in the children when none is assigned.
            if (view == null)
            {
                view = GetComponentInChildren<View>();
            }
            if (view != null)
            {
                view.Init(this, false);
            }
        }

        public abstract void GetAffectedElements();
        public virtual void PlayViewEffect()
        {
            if (view != null)
            {
                view.DestroyView(this, true, null);
            }
        }
        public virtual void RaiseOnEffectStart()
        {
            EffectsController effectController = Singleton<ControllerManager>.Instance.GetController<EffectsController>();
            effectController.AddEffect(this);
            if (OnStartEffect != null)
            {
                OnStartEffect(this);
            }
        }
        public virtual void RaiseOnEffectEnd()
        {
            EffectsController effectController = Singleton<ControllerManager>.Instance.GetController<EffectsController>();
            effectController.RemoveEffect(this);
            if (OnFinishEffect != null)
            {
                OnFinishEffect(this);
            }
            // Destruction waits delayToDestroyEffect seconds, so the object outlives the finish
            // callback.
            StartCoroutine(DestroyDelayed());
        }

        public virtual IEnumerator DestroyDelayed()
        {
            yield return new WaitForSeconds(delayToDestroyEffect);
            Destroy(gameObject);
        }

        protected void OnDestroy()
        {
            // Skips the decrement when no game logic is reported valid, so teardown never reaches
            // Instance.
            if (Singleton<Match3BoardGameLogic>.IsInstanceValid)
            { 
              Singleton<Match3BoardGameLogic>.Instance.DecrementCanWinLoseGame();
            }
        }

        public virtual void Execute(Match3BoardElement elementPosition, Action<AbstractDestroyElementEffect> onFinish = null)
        {
            // Paired with the decrement in OnDestroy, which runs once DestroyDelayed removes the
            // object.
            Singleton<Match3BoardGameLogic>.Instance.IncrementCanWinLoseGame();
            // Replaces OnFinishEffect only when a callback is passed; the assignment drops any
            // handlers already attached.
            if (onFinish != null)
            {
                OnFinishEffect = onFinish;
            }
            BoardElement = elementPosition;
            // Affected elements are gathered before the effect is registered and before
            // OnStartEffect listeners run.
            GetAffectedElements();
            RaiseOnEffectStart();
        }
    }
}
