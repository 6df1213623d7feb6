/*
 * Counts outstanding animation locks on the board and asks Match3BoardGameLogic to check the board
 * once the count is back to zero. Callers take a lock for an owner object with IncreaseLock and
 * give it back with DecreaseLock or DelayedDecreaseLock. lockObjets keeps each owner's share,
 * while unStableLock keeps the overall total. Each increase needs a matching decrease, because the
 * check runs only when the total reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core
{

    
    public class StabilityChecker : Singleton<StabilityChecker>
    {
        /// <summary>
        /// Protected, so code outside this class and its subclasses cannot create instances with
        /// new.
        /// </summary>
        protected StabilityChecker () {}

        /// <summary>
        /// An entry is removed when its count reaches zero, so a key that is present means the
        /// owner still holds a lock.
        /// </summary>
        public Dictionary<Object, int> lockObjets = new Dictionary<Object, int> ();

        public bool activateLog;

        protected int unStableLock;

        public void IncreaseLock (Object owner)
        {
            if (owner == null)
            {
                Debug.LogError ("cuidao");
            }
            if (!lockObjets.ContainsKey (owner))
            {
                lockObjets.Add (owner, 1);
            }
            else
            {
                lockObjets[owner]++;
            }
            if (activateLog)
            {
                Debug.Log ("[StabilityChecker] IncreaseLock. Obj = " + owner.name + ": Type = " + owner.GetType () + ". ID = " + owner.GetInstanceID () + ". Locks = " + lockObjets[owner]);
            }
            // Each owned lock also adds one to the overall total, so the per-owner and overall
            // counts move together.
            IncreaseLock (1);
        }

        public void IncreaseLock (int quantity)
        {
            unStableLock += quantity;
        }

        public void DelayedDecreaseLock (Object owner)
        {
            StartCoroutine (DelayedDecreaseLockCoroutine (owner));
        }

        /// <summary>
        /// The release lands two frame ends later, and any lock taken in between keeps the total
        /// above zero, so the board check is not triggered before that work starts.
        /// </summary>
        public IEnumerator DelayedDecreaseLockCoroutine (Object owner)
        {
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            DecreaseLock (owner);
        }

        public void DecreaseLock (Object owner)
        {
            if (!lockObjets.ContainsKey (owner))
            {
                if (owner == null)
                {
                    Debug.LogError ("DecreaseLock sin increase. OWNER NULL");
                }
                else
                {
                    Debug.LogError ("DecreaseLock sin increase Owner = " + owner + " . Id = " + owner.GetInstanceID ());
                }
                return;
            }
            lockObjets[owner]--;
            if (lockObjets[owner] == 0)
            {
                lockObjets.Remove (owner);
            }
            if (activateLog)
            {
                if (owner != null)
                {
                    string s = "[StabilityChecker] DecreaseLock. Obj = " + owner.name + ": Type = " + owner.GetType () + ". ID = " + owner.GetInstanceID ();
                    if (lockObjets.ContainsKey (owner))
                    {
                        s += ". Locks = " + lockObjets[owner];
                    }
                    else
                    {
                        s += ". Locks = 0";
                    }
                    Debug.Log (s);
                }
                else
                {
                    Debug.LogError ("[StabilityChecker] DecreaseLock. Obj = NULL");
                }
            }
            DecreaseLock (1);
        }

        /// <summary>
        /// Ignored while the total is already zero or for a non-positive quantity. Example: a total
        /// of 1 and a quantity of 3 give -2, which counts as stable, so the total is reset to 0
        /// before the check runs.
        /// </summary>
        public void DecreaseLock (int quantity)
        {
            if (unStableLock > 0 && quantity > 0)
            {
                unStableLock -= quantity;
                if (IsStable ())
                {
                    ResetLock ();
                    Check ();
                }
            }
        }

        public void ResetLock ()
        {
            unStableLock = 0;
        }

        public bool IsStable ()
        {
            return (unStableLock <= 0);
        }

        public int UnStableLock
        {
            get { return unStableLock; }
        }

        protected void Check ()
        {
            Match3BoardGameLogic.Instance.TryCheckStableBoard ();
        }

        /// <summary>
        /// Releases all of an owner's remaining locks at once: with 3 pending, the overall total
        /// drops by 3 and the entry is removed.
        /// </summary>
        public void CleanLocksForObject (Object owner)
        {
            if (owner != null && lockObjets.ContainsKey (owner))
            {
                Debug.LogError ("Warning, object " + owner + " is being clening pending stability locks: " + lockObjets[owner] + " ID = " + owner.GetInstanceID ());
                DecreaseLock (lockObjets[owner]);
                lockObjets.Remove (owner);
            }
        }

        /// <summary>
        /// Same release as CleanLocksForObject, but it runs after two frame ends and only if the
        /// owner still exists and still holds locks at that point.
        /// </summary>
        protected IEnumerator CleanLocksForObjectCoroutine (Object owner)
        {
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            if (owner != null && lockObjets.ContainsKey (owner))
            {
                Debug.LogError ("Warning, object " + owner + " is being clening pending stability locks: " + lockObjets[owner]);
                DecreaseLock (lockObjets[owner]);
                lockObjets.Remove (owner);
            }
        }
    }
}
