/*
 * View that hides all its child objects on Awake and shows them again timeToDelay seconds after
 * its destroy begins.
 */
using Pelmelio.Core.BoardComponent;
using System;
using UnityEngine;

public class TC_View_PlayEffectDelayed : View
{
    /// <summary>
    /// Seconds between the base destroy call and the moment the children become active.
    /// </summary>
    public float timeToDelay = 0;

    public TC_View_PlayEffectDelayed()
    {
    }

    override protected void Awake()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        base.Awake();
    }

    override public void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback = null)
    {
        base.DestroyView(sourceDestroy, useEffect, endCallback);
        this.DoAfterSeconds(timeToDelay, () =>
         {
             // Only the children present at that moment are reactivated.
             foreach (Transform child in transform)
             {
                 child.gameObject.SetActive(true);
             }
         });
    }
}
