/*
 * At runtime start, enables SRDebug in debug builds only, sizes DOTween for 500 tweens and 125
 * sequences, loads tweaks, starts sound, and adds the analytics UI listener one frame later.
 */
using UnityEngine;
using DG.Tweening;

public static class SystemInitializer
{
    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        if (Debug.isDebugBuild)
        {
            SRDebug.Init();
        }

        DOTween.SetTweensCapacity(500, 125);

        Debug.Log("[SystemInitializer] System initialization");

        TweaksSystem.Load();

        SoundManager.Instance.Init();

        ToscanaBlackboard.Instance.DoOnNextFrame(() =>
        {
            Analytics.Instance.gameObject.AddComponent<AnalyticsUIEventsListener>();
        });
    }
}
