/*
 * Plays clips on an Animator, either by name or from a request, by cross-fading or by jumping
 * straight to a clip's end, and reports when a counted playback finishes. Play(PlayRequest) stops
 * any pending wait coroutine, so only the latest request can raise OnStopPlaying and its
 * completion callback. A non-negative loop count with a normal play starts WaitForAnimToFinish,
 * which waits out the transition and then the clip's duration. Negative loops or instant plays
 * invoke the completion callback at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimationPlayer : MonoBehaviour
{
    public Animator animator;

    /// <summary>
    /// Wait coroutine of the current request, or null; kept so that a new Play can stop it.
    /// </summary>
    private Coroutine loopPlayback;

    public AnimationClip CurrentClip { get; private set; }

    [Serializable]
    public class PlayRequest
    {
        public AnimationClip clip;
        /// <summary>
        /// A negative value skips the completion wait and never raises OnStopPlaying; Play raises
        /// zero to one.
        /// </summary>
        public int loops = 1;
        public float crossFadeLength = 0.3f;
        public float speed = 1.0f;
    }

    public event Action<PlayRequest> OnStopPlaying;

    private void Awake()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
    }

    public void Play(string _clipName, int _loops, float _crossFade = 0.3f, bool _instanly = false, Action _onComplete = null)
    {
        if (animator == null)
        {
            Debug.LogError(string.Format("Can't find an animator component in {0}", gameObject.name));
            return;
        }

        PlayRequest request = new PlayRequest();
        request.loops = 1;
        request.crossFadeLength = _crossFade;

        var clips = animator.runtimeAnimatorController.animationClips;
        // The first clip in the controller with a matching name is used.
        request.clip = clips.FirstOrDefault(c => c.name == _clipName);

        if (request.clip != null)
        {
            Play(request, _instanly, _onComplete);
        }
        else
        {
            Debug.LogError(string.Format("Can't find clip with name {0}", _clipName));
        }
    }

    public AnimationClip[] GetClips()
    {
        AnimationClip[] clips = null;

        if (animator != null)
            clips = animator.runtimeAnimatorController.animationClips;
        else
            clips = new AnimationClip[]{};

        return clips;
    }

    public void Play(PlayRequest _request, bool _instanly = false, Action _onComplete = null)
    {
        CurrentClip = _request.clip;

        if (loopPlayback != null)
        {
            StopCoroutine(loopPlayback);
            loopPlayback = null;
        }

        AnimationEvents evt = animator.GetComponent<AnimationEvents>();
        if (evt != null)
        {
            // Instant plays disable AnimationEvents, so its handlers ignore events while the clip
            // jumps to its end.
            evt.enabled = !_instanly;
        }

        int layerIdx = 0;

        if (_instanly && _request.loops >= 0)
        {
            // The state is addressed by the clip's name, so the controller state must share that
            // name. Normalized time 1.0 starts the state at its end and shows the final pose
            // without a fade.
            animator.Play(_request.clip.name, layerIdx, 1.0f);
        }
        else
        {
            animator.CrossFade(_request.clip.name, _request.crossFadeLength, layerIdx);
        }

        if (_request.loops >= 0 && !_instanly)
        {
            _request.loops = Mathf.Max(1, _request.loops);
            loopPlayback = StartCoroutine(WaitForAnimToFinish(_request, _onComplete));
        }
        else
        {
            _onComplete.SafeInvoke();
        }

        // The coroutine reads animator.speed only after the transition ends, so its wait still
        // uses the speed set here.
        animator.speed = _request.speed;
    }

    private IEnumerator WaitForAnimToFinish(PlayRequest _request, Action _onComplete)
    {
        int layerIdx = 0;

        yield return new WaitUntil(() => { return !animator.IsInTransition(layerIdx); });
        // Length divided by state speed and animator speed, times loops: a 2 s clip at speed 2 with
        // 3 loops waits 3 s.
        yield return new WaitForSeconds(_request.clip.length / (animator.GetCurrentAnimatorStateInfo(layerIdx).speed * animator.speed) * _request.loops);

        loopPlayback = null;
        CurrentClip = null;

        OnStopPlaying.SafeInvoke(_request);
        _onComplete.SafeInvoke();
    }
}
