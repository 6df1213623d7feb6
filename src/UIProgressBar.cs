/*
 * Fills an Image and writes a percentage for _current out of _total, either at once or through a
 * DOTween tween shaped by fillProgressAnimCurve.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour
{
    public Image progressBar;
    public Text progressText;
    public AnimationCurve fillProgressAnimCurve;

    [Header("Animation Parameters")]
    public float fillProgressAnimDuration = 1.2f;

    public void SetProgress(bool _animated, int _current, int _total, Action _onComplete = null)
    {
        System.Action updateProgressText = () =>
        {
            progressText.text = GetProgressString(_current, _total);
        };

        // Example: 3 of 4 gives a fill of 0.75.
        float targetFillAmount = (float)_current / _total;
        if (_animated)
        {
            Tweener tween = null;
            tween = DOTween.To(() => progressBar.fillAmount, (value) =>
            {
                progressBar.fillAmount = value;
            }, targetFillAmount, fillProgressAnimDuration)
                .SetEase(fillProgressAnimCurve)
            .OnComplete(() =>
            {
                updateProgressText();
                _onComplete?.SafeInvoke();
            })
                .OnUpdate(() =>
                {
                    float elapsedPercentage = tween.ElapsedPercentage();
                    // The label assumes one step of progress: with _current 3 and _total 4, it
                    // runs from 50% to 75% during the tween. GetProgressString writes the final
                    // text on completion.
                    progressText.text = string.Format("{0:P0}", ((_current + elapsedPercentage - 1) / _total));
                });

            
        }
        else
        {
            updateProgressText();
            progressBar.fillAmount = targetFillAmount;
            _onComplete?.SafeInvoke();
        }
    }

    protected virtual string GetProgressString(int _current, int _total)
    {
        // Subclasses can override the final text. P0 shows a ratio such as 0.75 as a whole
        // percentage, formatted by the current culture.
        return string.Format("{0:P0}", 1f * _current / _total);
    }
}
