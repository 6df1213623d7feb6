/*
 * Shows the time left until a target moment given in ticks, lowering it by one second each second
 * while active. Init sets the remaining time and starts counting when possible. OnEnable resumes
 * counting, and OnDisable stops it without resetting the value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class UICountdownText : MonoBehaviour
{
    public TimeSpanExtensions.TimerFormat format;
    Text text;
    System.TimeSpan? timeSpan;

    Coroutine updateCoroutine;

    void Awake()
    {
        text = GetComponent<Text>();
        text.text = string.Empty;
    }

    public void Init(long _ticks)
    {
        timeSpan = new System.TimeSpan(_ticks - ToscanaBlackboard.NowLocal.Ticks);
        EnableLogic();
    }

    void OnEnable()
    {
        EnableLogic();
    }

    void OnDisable()
    {
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }
    }

    void EnableLogic()
    {
        if (isActiveAndEnabled && timeSpan != null && updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(UpdateText());
        }
    }

    IEnumerator UpdateText()
    {
        var secondTimeSpan = new System.TimeSpan(0, 0, 1);
        var wait = new WaitForSeconds((float)secondTimeSpan.TotalSeconds);
        while (true)
        {
            text.text = timeSpan.Value.ToString(format);
            yield return wait;
            // The field is read on each step, so a later Init while running changes the shown
            // value without starting a second coroutine.
            timeSpan -= secondTimeSpan;
        }
    }
}
