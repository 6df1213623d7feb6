/*
 * Shows the chapter card for the save game's current day: a picture from Resources and the
 * localized chapter name and number, upper-cased. The show animation plays, then the hide
 * animation at once, and the card deactivates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewDayUI : MonoBehaviour
{
    public Image picture;

    public Text chapterNameText;
    public Text chapterIdxLabel;

    UIAnimations        animation;
    Action              onDone;

    public static Sprite CurrentChapterPicture
    {
        // Example: day 7 loads StartPictures/Day_0007, with the number padded to four digits.
        get
        {
            return
                Resources.Load<Sprite>(
                    string.Format("StartPictures/Day_{0}",
                    ToscanaBlackboard.Instance.savegame.CurrentDay.ToString().PadLeft(4, '0')));
        }
    }

    void Awake()
    {
        animation = GetComponent<UIAnimations>();
    }

    void ExitFadeStarts()
    {
        onDone.SafeInvoke();
    }

    public void Show(Action _onDone)
    {
        if (gameObject.activeSelf)
        {
            return;
        }

        onDone = _onDone;
        gameObject.SetActive(true);

        int chapterIdx = ToscanaBlackboard.Instance.savegame.CurrentDay;
        picture.sprite = CurrentChapterPicture;

        // Every Text under the label, inactive ones included, gets the same string, so layered
        // copies stay identical.
        var texts = chapterNameText.GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            text.text = string.Format(LocalizationManager.Instance.GetText(string.Format("CHAPTER_{0}_NAME", chapterIdx))).ToUpper();
        }
        var idxTexts = chapterIdxLabel.GetComponentsInChildren<Text>(true);
        foreach (var text in idxTexts)
        {
            // CHAPTER_IDX is used as a format string whose first placeholder receives the day
            // number.
            text.text = string.Format(LocalizationManager.Instance.GetText("CHAPTER_IDX"), chapterIdx).ToUpper();
        }

        // play show animation
        animation.PlayShowAnimation(() =>
        {
            // Once the new day has shown, hide it
            animation.PlayHideAnimation(() =>
            {
                gameObject.SetActive(false);
            });
        });
    }

}
