/*
 * Holds helpers for calling callbacks and delegates that may be null, for delaying a callback by a
 * time or a frame, and for calling back once an animation clip has played. The delays run as
 * coroutines started on the behaviour passed in, so they belong to it. Each delayed callback goes
 * through SafeInvoke, so passing a null action is allowed.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers the game's scripts call as extension methods.
/// </summary>
public static class Extensions
{
    public static void SafeInvoke(this Action action)
    {
        // An event with no subscribers is null, so raising it this way does nothing instead of
        // throwing.
        if (action != null) action();
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg)
    {
        if (action != null) action(arg);
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null) action(arg1, arg2);
    }

    public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
    {
        if (action != null) action(arg1, arg2, arg3);
    }

    public static Coroutine DoAfterSeconds(this MonoBehaviour behaviour, float seconds, Action action)
    {
        return behaviour.StartCoroutine(AfterSeconds(seconds, action));
    }

    private static IEnumerator AfterSeconds(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action.SafeInvoke();
    }

    public static Coroutine DoOnNextFrame(this MonoBehaviour behaviour, Action action)
    {
        return behaviour.StartCoroutine(OnNextFrame(action));
    }

    private static IEnumerator OnNextFrame(Action action)
    {
        // Yielding null resumes the coroutine on the next frame.
        yield return null;
        action.SafeInvoke();
    }

    /// <summary>
    /// Plays the clip of the object's Animation at the given speed (-1 plays it backwards) and calls
    /// back when it has played.
    /// </summary>
    public static void DoAfterAnimation(this MonoBehaviour behaviour, string clipName, float speed, Action onDone)
    {
        behaviour.DoAfterAnimation(behaviour.GetComponent<Animation>(), clipName, speed, onDone);
    }

    public static void DoAfterAnimation(this MonoBehaviour behaviour, Animation animation, string clipName, float speed, Action onDone)
    {
        // With no Animation, or no clip of that name, onDone runs at once, before this method
        // returns.
        AnimationState state = animation != null ? animation[clipName] : null;
        if (state == null)
        {
            onDone.SafeInvoke();
            return;
        }
        state.speed = speed;
        // Backwards playback has to start from the clip's end; forward playback starts from its
        // beginning.
        state.time = speed < 0 ? state.length : 0f;
        animation.Play(clipName);
        // The callback waits for the clip's length scaled by the speed, so a 1.5 s clip at speed 2
        // or -2 calls back after 0.75 s.
        behaviour.DoAfterSeconds(state.length / Mathf.Abs(speed), onDone);
    }

    public static DG.Tweening.Tweener MoveTweenActionWithPath(this Transform objectToMove, Vector3 finalPosition, float animDuration, float curveOffset = 1.5f, float middlePointPos = 0.5f, Action onDone = null)
    {
        return ToscanaTools.MoveTweenActionWithPath(objectToMove, finalPosition, animDuration, curveOffset, middlePointPos, onDone);
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        // Unity's own null comparison treats a missing component as null.
        return component != null ? component : gameObject.AddComponent<T>();
    }
}
