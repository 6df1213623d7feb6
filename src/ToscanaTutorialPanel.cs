/*
 * Shows and hides the tutorial message box with scale animations, filling its text through
 * LocalizationManager. Show and Hide each play a clip and call the optional callback once the
 * clip's length has elapsed.
 */
using System;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Input;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animation))]
public class ToscanaTutorialPanel : MonoBehaviour
{
    public Text messageText;
    public Text continueText;
    Animation anim;

    void Awake()
    {
        this.anim = this.GetComponent<Animation>();
        // The continue hint starts hidden, and tutorial steps turn it on when a click is awaited.
        this.continueText.text = LocalizationManager.Instance.GetText("TAP_TO_CONTINUE");
        this.continueText.enabled = false;
    }

    public void Show(string _messageKey, Vector3 _localPosition, Action _onDone = null)
    {
        this.messageText.text = LocalizationManager.Instance.GetText(_messageKey);
        this.transform.localPosition = _localPosition;

        var popupUpAnimClip = this.anim.GetClip("TutorialPanel_ScaleUp");
        this.anim.Play(popupUpAnimClip.name);

        // Timed by the clip's length rather than by watching the animation.
        this.DoAfterSeconds(popupUpAnimClip.length, () => 
        {
            _onDone.SafeInvoke();
        });
    }

    public void Hide(Action _onDone = null)
    {
        var popupDownAnimClip = this.anim.GetClip("TutorialPanel_ScaleDown");
        this.anim.Play(popupDownAnimClip.name);

        this.DoAfterSeconds(popupDownAnimClip.length, () => 
        {
            _onDone.SafeInvoke();
        });
    }
}
