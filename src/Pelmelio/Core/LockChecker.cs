/*
 * Singleton registry that counts locks per owner object. Each RegisterLock adds one to the owner's
 * count, each UnregisterLock removes one and drops the entry at zero, and IsLocked stays true
 * while any owner remains. CleanLocksForObject forcibly clears an owner's remaining locks two
 * frames later.
 */
using Pelmelio.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core
{
    public class LockChecker: Singleton<LockChecker>
    {
        /// <summary>
        /// Also true when the dictionary is null.
        /// </summary>
        public bool IsLocked {  get => lockObjets == null || lockObjets.Count > 0; }

        public Dictionary<UnityEngine.Object,int> lockObjets = new Dictionary<UnityEngine.Object, int>();

        public bool activateLog;

        protected LockChecker()
        {

        }

        public void RegisterLock(UnityEngine.Object owner)
        {
            if (!lockObjets.ContainsKey(owner))
            {
                lockObjets.Add(owner, 1);
            }else{
                // Registering twice and unregistering once leaves a count of 1, so the owner still
                // holds a lock.
                lockObjets[owner] += 1;
            }

            if (activateLog)
            {
                Debug.Log("[LockChecker] RegisterLock. Obj = " + owner.name + ":" + owner.GetInstanceID() + ". Locks = " + lockObjets[owner]);
            }            
        }

        public void UnregisterLock(UnityEngine.Object owner)
        {
            // An unlock with no matching lock logs an error and changes nothing.
            if (!lockObjets.ContainsKey(owner))
            {
                Debug.LogError("Unlocking element but no had been locked first");
                return;
            }
            else
            {
                lockObjets[owner] -= 1;
                if (lockObjets[owner] == 0)
                {
                    // Removing entries that reach zero keeps Count equal to the number of owners
                    // still holding locks, which IsLocked depends on.
                    lockObjets.Remove(owner);
                }
            }

            if (activateLog)
            {
                string loggedMsge = "[LockChecker] UnregisterLock. Obj = " + owner.name + ":" + owner.GetInstanceID(); 
                if(lockObjets.ContainsKey(owner))
                {
                    loggedMsge += ". Locks = " + lockObjets[owner];
                }
                else
                {
                    loggedMsge += ". Locks = 0";
                }

                Debug.Log(loggedMsge);
            }
        }

        protected void Check()
        {

        }

        public void CleanLocksForObject(UnityEngine.Object owner)
        {
            StartCoroutine(CleanLocksForObjectCoroutine(owner));
        }

        protected IEnumerator CleanLocksForObjectCoroutine(UnityEngine.Object owner)
        {
            // Waits until the end of two frames before checking, so unlocks issued in the meantime
            // are applied first.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // ReferenceEquals is used because Unity's == treats destroyed objects as null; this
            // way a destroyed owner's entry can still be removed.
            if (!ReferenceEquals(owner, null) && lockObjets.ContainsKey(owner))
            {
                Debug.LogError("Warning, object " + owner + " is being clening pending locks: " + lockObjets[owner]);
                lockObjets[owner] = 0;
                lockObjets.Remove(owner);
            }
        }
    }
}
