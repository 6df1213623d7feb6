/*
 * Hosts a minigame in a popup. Show spawns the prefab, plays the show animation, then runs the
 * intro sequence. After the intro, the game starts, the balloon and the allowed skip button
 * appear, and a hint timer runs. When the minigame completes, the hint and controls go away and
 * the outro runs; its end hides the popup, destroys the minigame and reports whether it was
 * skipped. Presses on this object's collider reset the idle timer behind hints.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BoxCollider))]
public class MiniGamesUI : MonoBehaviour
{
    public Transform    minigamePivot;
    public UIButtonClick skipButton;

    public GameObject   balloonPivot;

    UIAnimations        animation;

    Action<bool>        onDone;

    MiniGameActivity    minigame;

    public float        timeToEnableHint  = 15;
    /// <summary>
    /// Idle seconds counted by ShowHintChecker. float.MinValue means paused, because time is only
    /// added while the value is at least zero.
    /// </summary>
    float               elapsedSinceLastInteraction;

    bool                hintVisible;

    Collider            hintCollider;

    Coroutine           hintChecker;


    [SerializeField]
    Text balloonText;

    SequenceGraph introSeq;
	 SequenceGraph outroSeq;

    void Awake()
    {
        animation = GetComponent<UIAnimations>();
        skipButton.onClick += (arg1, arg2) => { Hide(_skipped: true); };
        skipButton.GetComponentInChildren<Text>().text = string.Format("{0} >>", LocalizationManager.Instance.GetText("SKIP"));

        hintCollider = GetComponent<BoxCollider>();
        // The collider feeds OnMouseDown and OnMouseUp. It stays off until the intro ends, so only
        // presses during play count.
        hintCollider.enabled = false;
    }

    public void Show(MiniGameActivity _minigamePrefab, SequenceGraph _introSeq, SequenceGraph _outroSeq, Action<bool> _onDone)
    {
        if (gameObject.activeSelf)
        {
            return;
        }

        skipButton.gameObject.SetActive(false);

        balloonPivot.gameObject.SetActive(false);
        balloonText.text = string.Empty;

        onDone = _onDone;

        minigame = Instantiate(_minigamePrefab, minigamePivot);
        minigame.minigamesUI = this;
        gameObject.SetActive(true);
        
        minigame.SequencePlayer.OnSequenceGraphStarted += SeqPlayerOnOnSequenceGraphStarted;
        minigame.SequencePlayer.OnSequenceGraphCompleted += SeqPlayerOnOnSequenceGraphCompleted;

        introSeq = _introSeq;
        outroSeq = _outroSeq;

        minigame.PrepareToShow();

        // The checker is stopped and any hint cleared before the outro, so no hint appears over
        // it.
        minigame.OnCompleted += () =>
        {
            // Stop hint checker
            if (hintChecker != null)
            {
                StopCoroutine(hintChecker);
                hintChecker = null;
            }
            // Hide hint if it is being shown
            if (hintVisible)
            {
                hintVisible = false;
                minigame.ShowHint(false);
            }

            // Disable raycast on BG
            hintCollider.enabled = false;

            // Inmediately hide the following things
            skipButton.gameObject.SetActive(false);
            balloonPivot.gameObject.SetActive(false);
            
            // Play outro sequence
            minigame.SequencePlayer.Run(outroSeq);
        };

        animation.PlayShowAnimation(() =>
        {
            minigame.SequencePlayer.Run(introSeq);
        });
    }

    private void SeqPlayerOnOnSequenceGraphStarted(SequencePlayer _player)
    {
        PrepareUIForDialogs(true);
    }

    private void SeqPlayerOnOnSequenceGraphCompleted(SequencePlayer _player, SequenceBaseGraph _graph)
    {
        PrepareUIForDialogs(false);

        // Both sequences share this handler and are told apart by reference.
        if (_graph == introSeq)
        {
            minigame.Play();
            if (minigame.canBeSkipped)
            {
                skipButton.gameObject.SetActive(true);
            }
            balloonPivot.gameObject.SetActive(true);

            // Activate hints
            hintCollider.enabled = true;
            hintChecker = StartCoroutine(ShowHintChecker());
        }
        else if (_graph == outroSeq)
        {
            minigame.EndActivity();
            Hide(_skipped: false);
        }
    }

    public void SetBalloonText(string _textKey)
    {
        balloonText.text = LocalizationManager.Instance.GetText(_textKey);
    }

    void Hide(bool _skipped)
    {
        // A skip tells the minigame first, then hides like a normal finish; onDone gets true only
        // on this path.
        if (_skipped)
        {
            minigame.Skip();
        }

        animation.PlayHideAnimation(() =>
        {
            gameObject.SetActive(false);
            Destroy(minigame.gameObject);
            onDone.SafeInvoke(_skipped);
        });
    }

    private void OnMouseDown()
    {
        // Hide hints if it is being shown
        if (hintVisible)
        {
            hintVisible = false;
            minigame.ShowHint(false);
        }

        // Reset elapsed time
        elapsedSinceLastInteraction = float.MinValue;
    }

    private void OnMouseUp()
    {
        // Reset elapsed time
        elapsedSinceLastInteraction = 0;
    }

    private void PrepareUIForDialogs(bool dialogsVisible)
    {
        // A dialog hides the balloon and pauses the idle count. When it ends, both return and
        // counting restarts from zero.
        elapsedSinceLastInteraction = dialogsVisible ? float.MinValue : 0;
        balloonPivot.gameObject.SetActive(!dialogsVisible);
    }

    private IEnumerator ShowHintChecker()
    {
        elapsedSinceLastInteraction = 0f;
        while (true)
        {
            // Example: with timeToEnableHint at 15, fifteen one-second ticks without a press show
            // the hint. It stays until a press, since the visible flag sends later loops to the
            // waiting branch.
            if (elapsedSinceLastInteraction >= timeToEnableHint && !hintVisible)
            {
                hintVisible = true;
                minigame.ShowHint(hintVisible);
            }
            else
            {
                yield return new WaitForSeconds(1f);
                if (elapsedSinceLastInteraction >= 0f)
                {
                    elapsedSinceLastInteraction += 1f;
                }
            }
        }
    }
}
