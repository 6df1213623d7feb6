/*
 * Shows a curtain with optional localized text: show animation, a wait of _duration seconds, hide
 * animation, then _onFinish and deactivation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICurtain : MonoBehaviour
{
    UIAnimations        animation;
    Text                text;

    void Awake()
    {
        text            = GetComponentInChildren<Text>(true);
        animation       = GetComponent<UIAnimations>();
    }
    public void Show(string textId, float _duration, Action _onFinish = null)
    {
        // Activating first runs Awake on a first showing, so text and animation are set before
        // use.
        gameObject.SetActive(true);

        if (string.IsNullOrEmpty(textId))
        {
            text.text = string.Empty;
        }
        else
        {
            text.text = LocalizationManager.Instance.GetText(textId);
        }
        // play show animation
        animation.PlayShowAnimation(() =>
        {
            this.DoAfterSeconds(_duration, () =>
            {
                animation.PlayHideAnimation(() =>
                {
                    _onFinish?.SafeInvoke();
                    gameObject.SetActive(false);
                });
            });
        });
    }
}
