/*
 * Asks for a piggy name and hands it to the Show callback when OK is pressed, falling back to a
 * localized default name when the field is empty. Update watches the on-screen keyboard and slides
 * the content to the top pivot while it is visible and back to the centre otherwise. OK stays
 * disabled during each move and is enabled again only at the centre.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NamePiggyPopup : Popup {

    private const string DefaultPiggyNameKey = "DEFAULT_PIGGY_NAME";

    public RectTransform topPivot;
    public RectTransform centerPivot;
    public RectTransform content;
    public InputField inputField;
    public CanvasGroup okButtonGroup;

    private Sequence transitionSeq;
    private Action<string> onDone;
    /// <summary>
    /// Null until the first Update, which forces the initial placement.
    /// </summary>
    private bool? keyboardWasVisible;

    private void Awake() {
        (inputField.placeholder as Text).text = LocalizationManager.Instance.GetText(DefaultPiggyNameKey);
        inputField.DeactivateInputField();
    }

    public override void AnimateIn(Action _onDone) {
        // Input focus is given only after the open animation has ended.
        base.AnimateIn(() => {
            _onDone.SafeInvoke();
            inputField.ActivateInputField();
        });
    }

    public override void OnPopupPanelButtonClick(string _buttonTag) {
        if (_buttonTag == "ok") {
            var name = inputField.text;
            name = string.IsNullOrEmpty(name) ? LocalizationManager.Instance.GetText(DefaultPiggyNameKey) : name;

            PopupManager.Instance.Done(this, () => {
                onDone.SafeInvoke(name);
            });
        }
    }

    public void UpdateContentPosition(RectTransform _pivot) {
        if (content.parent != _pivot) {
            // Any running move is killed first so two sequences never drive the content at once.
            transitionSeq?.Kill();
            transitionSeq = null;

            // Reparenting keeps the world position, so the tween to local zero slides the content
            // from where it was onto the new pivot.
            content.SetParent(_pivot, true);
            okButtonGroup.interactable = false;

            transitionSeq = DOTween.Sequence().SetDelay(0.15f).OnComplete(() => {
                // OK becomes usable only after a move ending at the centre; at the top it stays
                // disabled and faded to 0.6.
                okButtonGroup.interactable = _pivot == centerPivot;
                transitionSeq = null;
            })
            .Join(
                content.DOLocalMove(Vector3.zero, 0.25f)
                       .SetEase(Ease.InOutSine)
            )
            .Join(
                okButtonGroup.DOFade(_pivot == centerPivot ? 1.0f : 0.6f, 0.25f)
                             .SetEase(Ease.InOutSine)
            );
        }
    }

    protected override void Update() {
        if (keyboardWasVisible == null || TouchScreenKeyboard.visible != keyboardWasVisible) {
            keyboardWasVisible = TouchScreenKeyboard.visible;
            UpdateContentPosition(keyboardWasVisible.Value ? topPivot : centerPivot);
        }
    }

    public static void Show(Action<string> _onDone = null) {
        var popup = PopupManager.CreatePopupFromName("Map/NamePiggyPopup").GetComponent<NamePiggyPopup>();
        popup.onDone = _onDone;

        PopupManager.Instance.Show(popup);
    }
}
