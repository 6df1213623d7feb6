using System;
using UnityEngine;

/// <summary>
/// Plays a UI panel's named clips on its Animation and calls back when a clip has played.
/// </summary>
public class UIAnimations : MonoBehaviour
{
    public string showAnimation = "Show";
    public string hideAnimation = "Hide";

    public void PlayShowAnimation(Action onDone = null)
    {
        PlayAnimation(showAnimation, onDone);
    }

    public void PlayHideAnimation(Action onDone = null)
    {
        PlayAnimation(hideAnimation, onDone);
    }

    public void PlayAnimation(string clipName, Action onDone = null)
    {
        this.DoAfterAnimation(clipName, 1f, onDone);
    }
}
