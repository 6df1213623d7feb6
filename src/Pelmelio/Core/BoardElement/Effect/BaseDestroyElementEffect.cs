/*
 * Runs a timed destroy effect around one board element. It gathers the affected pieces and retains
 * them, optionally locking them too. After a start delay it plays a shockwave on neighbouring
 * pieces and destroys the affected tiles, either in one pass or one per interval. Two coroutines
 * run side by side: ReturnCallback waits destroyDuration while DelayedExecution does the
 * destruction. RaiseOnEffectEnd completes only once both are done, and then releases, unlocks and
 * clears the affected elements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.Utils;
using System;

namespace Pelmelio.Core.BoardElement.Effect
{
    public abstract class BaseDestroyElementEffect : AbstractDestroyElementEffect
    {
        /// <summary>
        /// True from RaiseOnEffectStart until RaiseOnEffectEnd gets past its completion check.
        /// </summary>
        [HideInInspector] public bool isRunning;
        /// <summary>
        /// When set, the origin and the affected elements are locked on Execute and unlocked when
        /// the effect ends.
        /// </summary>
        public bool blockAffectedBoardPiecesUntilFinish;

        /// <summary>
        /// Derived once in Init: true when the matching delay is zero, which selects the immediate
        /// pass instead of the coroutine.
        /// </summary>
        protected bool destroyAffectedTogether;
        protected bool shockwaveAffectedTogether;
        /// <summary>
        /// Set once the destroy pass has visited every affected element; RaiseOnEffectEnd does not
        /// finish until this is true.
        /// </summary>
        protected bool allElementsDestroyed;

        /// <summary>
        /// Decides whether the destroy pass ends the effect itself. Init sets it true only when
        /// destroyDuration is zero, and RaiseOnEffectEnd also sets it true when the timer fires
        /// before destruction is done.
        /// </summary>
        [HideInInspector] public bool destroyEffectAfterAffectedElementsFinished = true;

        /// <summary>
        /// Delays are in seconds; a zero delay makes that pass run without any waits.
        /// </summary>
        public float delayBetweenDestroyAffectedElements = 0.3f;
        public float delayBetweenShockwaveAffectedElements = 0.3f;
        public float delayBetweenShockwaveAndDestroy = 0.1f;
        public float timeToStartDestroyAffectedElements = 0.5f;

        /// <summary>
        /// Runs once per instance, so later calls keep the flags computed the first time even if
        /// the delay fields change.
        /// </summary>
        public override void Init(List<DefaultTile> tilesList = null)
        {
            if (!initialized)
            {
                this.destroyEffectAfterAffectedElementsFinished = this.destroyDuration == 0;
                this.destroyAffectedTogether = this.delayBetweenDestroyAffectedElements == 0;
                this.shockwaveAffectedTogether = this.delayBetweenShockwaveAffectedElements == 0;
                this.AffectedElements = new List<Match3BoardElement>();
                this.NeigbourElements = new List<Match3BoardElement>();
                this.InitView();
                initialized = true;
            }
        }

        /// <summary>
        /// Resets allElementsDestroyed for a new run. Execute calls this after starting its
        /// coroutines, and both coroutines wait before reading or setting this flag.
        /// </summary>
        public override void RaiseOnEffectStart()
        {
            isRunning = true;
            this.allElementsDestroyed = false;
            base.RaiseOnEffectStart();
        }

        /// <summary>
        /// Two paths call this. If the destroy pass is not done yet, the timer fired first, so the
        /// flag is flipped and the pass calls back here when it finishes. Example: destroyDuration
        /// 1, start delay 0.5, shockwave gap 0.1 and three destroyable elements 0.3 apart.
        /// Destruction begins at 0.6, and because a wait follows each destroyed element, the pass
        /// completes at 1.5. The timer call at 1.0 therefore returns early, and the effect ends at
        /// 1.5.
        /// </summary>
        public override void RaiseOnEffectEnd()
        {
            if (!this.allElementsDestroyed)
            {
                destroyEffectAfterAffectedElementsFinished = true;
                return;
            }

            isRunning = false;
            this.allElementsDestroyed = true;
            this.destroyEffectAfterAffectedElementsFinished = this.destroyDuration == 0;
            // Release and unlock walk AffectedElements, so they must run before the list is
            // cleared.
            this.ReleaseAffectedElements();
            this.UnlockAffectedElements();
            this.ClearAffectedElements();
            base.RaiseOnEffectEnd();
        }

        public virtual IEnumerator ReturnCallback()
        {
            // Even a zero destroyDuration yields before RaiseOnEffectEnd is called.
            yield return new WaitForSeconds(this.destroyDuration);
            this.RaiseOnEffectEnd();
        }

        public override void Execute(Match3BoardElement elementPosition, Action<AbstractDestroyElementEffect> onFinish = null)
        {
            Singleton<Match3BoardGameLogic>.Instance.IncrementCanWinLoseGame();

            // A null onFinish keeps any previously stored callback.
            if (onFinish != null)
            {
                OnFinishEffect = onFinish;
            }

            this.BoardElement = elementPosition;
            this.GetAffectedElements();
            this.RetainAffectedElements();
            this.LockAffectedElements();
            // Sorting runs after retain and lock, so it only changes the order in which the
            // destroy pass visits the elements.
            this.SortAffectedElements();

            // The neighbour list is emptied on every run but refilled only when expansiveRatio is
            // positive; with a zero ratio the shockwave has no targets.
            if (this.NeigbourElements != null)
            {
                this.NeigbourElements.Clear();
            }

            if (this.expansiveRatio > 0)
            {
                this.GetNeighboursElements();
            }

            StartCoroutine(this.DelayedExecution());
            StartCoroutine(this.ReturnCallback());
            this.PlayViewEffect();
            RaiseOnEffectStart();
        }

        /// <summary>
        /// Collects pieces linked to any affected element that are not affected themselves, not
        /// already collected and not the origin element. Each affected element is treated as a
        /// Match3BoardPiece.
        /// </summary>
        protected virtual void GetNeighboursElements()
        {
            foreach (Match3BoardElement element in this.AffectedElements)
            {
                foreach (Match3BoardPiece neigbourPieces in (element as Match3BoardPiece).links)
                {
                    if (neigbourPieces != null && !this.AffectedElements.Contains(neigbourPieces) && !this.NeigbourElements.Contains(neigbourPieces) && neigbourPieces != this.BoardElement)
                    {
                        this.NeigbourElements.Add(neigbourPieces);
                    }
                }
            }
        }

        /// <summary>
        /// Retain is not gated by blockAffectedBoardPiecesUntilFinish; ReleaseAffectedElements
        /// undoes it for the same elements when the effect ends.
        /// </summary>
        protected virtual void RetainAffectedElements()
        {
            if (this.BoardElement != null)
            {
                this.BoardElement.Retain(this, false);
            }

            if (this.AffectedElements != null && this.AffectedElements.Count > 0)
            {
                foreach (Match3BoardElement element in this.AffectedElements)
                {
                    element.Retain(this, false);
                }
            }
        }

        /// <summary>
        /// Lock and UnlockAffectedElements share the same gate, so locks always stay paired.
        /// </summary>
        protected virtual void LockAffectedElements()
        {
            if (!this.blockAffectedBoardPiecesUntilFinish)
            {
                return;
            }

            if (this.BoardElement != null)
            {
                this.BoardElement.Lock();
            }

            if (this.AffectedElements != null && this.AffectedElements.Count > 0)
            {
                foreach (Match3BoardElement element in this.AffectedElements)
                {
                    element.Lock();
                }
            }
        }

        protected virtual void ReleaseAffectedElements()
        {
            if (this.BoardElement != null)
            {
                this.BoardElement.Release();
            }

            if (this.AffectedElements != null && this.AffectedElements.Count > 0)
            {
                foreach (Match3BoardElement element in this.AffectedElements)
                {
                    element.Release();
                }
            }
        }

        public void ClearAffectedElements()
        {
            if (this.AffectedElements != null)
            {
                this.AffectedElements.Clear();
            }
        }

        protected virtual void UnlockAffectedElements()
        {
            if (!this.blockAffectedBoardPiecesUntilFinish)
            {
                return;
            }

            if (this.BoardElement != null)
            {
                this.BoardElement.Unlock();
            }

            if (this.AffectedElements != null && this.AffectedElements.Count > 0)
            {
                foreach (Match3BoardElement element in this.AffectedElements)
                {
                    element.Unlock();
                }
            }
        }

        /// <summary>
        /// The timeline is: wait for the start delay, start the shockwave, wait the
        /// shockwave-to-destroy gap, then start destruction. A delayed shockwave runs as its own
        /// coroutine, so it may still be walking neighbours while destruction proceeds.
        /// </summary>
        protected virtual IEnumerator DelayedExecution()
        {
            yield return new WaitForSeconds(this.timeToStartDestroyAffectedElements);
            PlayShockwave();
            yield return new WaitForSeconds(this.delayBetweenShockwaveAndDestroy);
            this.DestroyAffectedElements();
        }

        protected virtual void PlayShockwave()
        {
            if (!this.shockwaveAffectedTogether)
            {
                StartCoroutine(this.ShockwaveAffectedElementsDelayed());
            }
            else
            {
                this.ShockwaveAffectedElementsInmediate();
            }
        }

        protected virtual void DestroyAffectedElements()
        {
            if (!this.destroyAffectedTogether)
            {
                StartCoroutine(this.DestroyAffectedElementsDelayed());
            }
            else
            {
                this.DestroyAffectedElementsInmediate();
            }
        }

        /// <summary>
        /// A wait follows only elements that pass the filter, so skipped elements add no delay. The
        /// last destroyed element still adds one wait before the pass is marked done.
        /// </summary>
        protected virtual IEnumerator DestroyAffectedElementsDelayed()
        {
            foreach (Match3BoardElement element in this.AffectedElements)
            {
                if (this.IsPossibleDestroyAffectedElement(element))
                {
                    this.DestroyAffectedElement(element, false, true);
                    yield return new WaitForSeconds(this.delayBetweenDestroyAffectedElements);
                }
            }

            allElementsDestroyed = true;

            if (this.destroyEffectAfterAffectedElementsFinished)
            {
                this.RaiseOnEffectEnd();
            }
        }

        protected virtual void DestroyAffectedElementsInmediate()
        {
            foreach (Match3BoardElement element in this.AffectedElements)
            {
                if (this.IsPossibleDestroyAffectedElement(element))
                {
                    this.DestroyAffectedElement(element, false, true);
                }
            }

            allElementsDestroyed = true;

            if (this.destroyEffectAfterAffectedElementsFinished)
            {
                this.RaiseOnEffectEnd();
            }
        }

        protected virtual IEnumerator ShockwaveAffectedElementsDelayed()
        {
            // Null neighbours are skipped without a wait.
            if (this.NeigbourElements != null)
            {
                foreach (Match3BoardElement element in this.NeigbourElements)
                {
                    if (element != null)
                    {
                        this.ShockwaveAffectedElement(element);
                        yield return new WaitForSeconds(this.delayBetweenShockwaveAffectedElements);
                    }
                }
            }
        }

        protected virtual void ShockwaveAffectedElementsInmediate()
        {
            if (this.NeigbourElements != null)
            {
                foreach (Match3BoardElement element in this.NeigbourElements)
                {
                    if (element != null)
                    {
                        this.ShockwaveAffectedElement(element);
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to reorder AffectedElements before destruction; the base keeps the
        /// gathered order.
        /// </summary>
        protected virtual void SortAffectedElements()
        {
        }

        /// <summary>
        /// Filter hook; the base destroys every affected element.
        /// </summary>
        protected virtual bool IsPossibleDestroyAffectedElement(Match3BoardElement element)
        {
            return true;
        }

        /// <summary>
        /// The tile is destroyed only if it is not already destroying and has no destroy source and
        /// no owner. ElementAffectedBy is called on the element either way, including on empty
        /// pieces.
        /// </summary>
        protected virtual void DestroyAffectedElement(Match3BoardElement element, bool forceDestroy = false, bool useEffect = true)
        {
            DefaultTile elementTile = (element as Match3BoardPiece).Tile;

            if (elementTile != null && !elementTile.IsDestroying && elementTile.sourceDestroy == null && elementTile.owner == null)
            {
                elementTile.Destroy(this, forceDestroy, useEffect);
            }

            element.ElementAffectedBy(this);
        }

        /// <summary>
        /// Skips non-piece elements and tiles without a view, and passes the origin element's local
        /// position to the view.
        /// </summary>
        protected virtual void ShockwaveAffectedElement(Match3BoardElement element)
        {
            DefaultTile tile = element is Match3BoardPiece ? (element as Match3BoardPiece).Tile : null;

            if (tile != null && tile.view != null)
            {
                tile.view.AffectedByShockwave(BoardElement.transform.localPosition);
            }
        }
    }
}
