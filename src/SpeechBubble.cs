/*
 * Shows text in a bubble whose background scales in and out with DOTween. Say sets the text and
 * scales up, optionally hiding after a duration. ShutUp stops that timer, scales down or snaps to
 * zero, then deactivates and clears the text. The arrow hides while PositionTransfer reports
 * clamping.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour
{
    public GameObject       arrow;

    Text                    bubbleText;
    Coroutine               stopSayingWait;
    RectTransform           bgPivot;
    Tween                   hideTween;

    PositionTransfer posTransfer;

        // Use this for initialization
    void Awake ()
    {
        bubbleText = GetComponentInChildren<Text>();
        bgPivot = transform.GetChild(0) as RectTransform;
        posTransfer = GetComponent<PositionTransfer>();

        var closeBtn = GetComponentInChildren<UIButtonClick>(true);
        if(closeBtn != null)
        {
            // Needs an object tagged DragableCamera in the scene, whose DragableCamera becomes the
            // passer's handler.
            var passer = closeBtn.gameObject.AddComponent<UIDragPasser>();
            passer.handler = GameObject.FindGameObjectWithTag("DragableCamera").GetComponent<DragableCamera>();
        }

        // Starts hidden at zero scale, which is why Say scales up to one.
        ShutUp(_animated: false);
	}

    void LateUpdate ()
    {
        if (posTransfer != null)
        {
            arrow.SetActive(!posTransfer.Clamped);
        }
    }

    public void Say(string _text, float _duration)
    {
        // Say callback
        System.Action Say = () =>
        {
            bubbleText.text = _text;
            gameObject.SetActive(true);
            bgPivot.DOScale(Vector3.one, 0.15f);

            if (_duration > 0)
            {
                stopSayingWait = StartCoroutine(StopSaying(_duration));
            }
        };

        // If a timed message is pending, hide it with the animation and show the new text
        // afterwards. Otherwise kill any hide tween so it cannot deactivate the bubble after the
        // new text appears.
        if (stopSayingWait != null)
        {
            ShutUp(true, () => Say());
        }
        else
        {
            if (hideTween != null)
            {
                hideTween.Kill();
                hideTween = null;
            }

            Say();
        }
    }

    public void Mutter()
    {
        // A negative duration starts no timer, so this stays until ShutUp or another Say.
        Say("...", -1);
    }

    public void ShutUp(bool _animated = true, System.Action _onDone = null)
    {
        if (stopSayingWait != null)
        {
            StopCoroutine(stopSayingWait);
            stopSayingWait = null;
        }

        System.Action onComplete = () =>
        {
            gameObject.SetActive(false);
            bubbleText.text = string.Empty;
            _onDone?.SafeInvoke();
        };

        Vector3 hiddenScale = Vector3.zero;

        if (_animated)
        {
            hideTween = bgPivot.DOScale(hiddenScale, 0.15f)
                .OnComplete(() =>
                {
                    hideTween = null;
                    onComplete();
                });
        }
        else
        {
            bgPivot.localScale = hiddenScale;
            onComplete();
        }

    }

    IEnumerator StopSaying(float _wait)
    {
        yield return new WaitForSeconds(_wait);
        // Cleared before ShutUp so ShutUp does not try to stop this running coroutine.
        stopSayingWait = null;
        ShutUp(true);
    }

}
