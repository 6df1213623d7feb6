using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A new task's card on the map: it flies from where it was placed to its pivot, stays there
/// showTime seconds, then leaves the pivot and shrinks away. Kill ends it at once.
/// </summary>
public class TaskAnimationInfo : MonoBehaviour
{
    public float flyTime = 0.5f;
    public float showTime = 2.5f;

    private Sequence sequence;
    private Action onPivotFree;
    private Action onDone;

    public void ShowTask(int _pivotIdx, Action _onPivotFree, Action _onDone)
    {
        onPivotFree = _onPivotFree;
        onDone = _onDone;
        // Cards on later pivots arrive a little later, one after the other.
        sequence = DOTween.Sequence()
            .AppendInterval(_pivotIdx * 0.2f)
            .Append(transform.DOLocalMove(Vector3.zero, flyTime))
            .AppendInterval(showTime)
            .AppendCallback(FreePivot)
            .Append(transform.DOScale(0f, flyTime))
            .OnComplete(Finish);
    }

    public void Kill()
    {
        if (sequence != null)
        {
            sequence.Kill();
        }
        FreePivot();
        Finish();
    }

    private void FreePivot()
    {
        var action = onPivotFree;
        onPivotFree = null;
        action.SafeInvoke();
    }

    private void Finish()
    {
        sequence = null;
        var action = onDone;
        onDone = null;
        action.SafeInvoke();
    }
}
