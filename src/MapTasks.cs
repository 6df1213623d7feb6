/*
 * Shows task cards, each animated from tasksOrigin to one of several slot pivots, and tracks which
 * slots are taken. ShowTask uses the first free slot in array order; when all are taken, it stops
 * the used slots' animations and reuses slot 0. One animation callback frees the slot. The other
 * destroys the card and runs the caller's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapTasks : MonoBehaviour
{
    public Transform tasksOrigin;
    public GameObject taskInfoPrefab;
    public GameObject[] taskPivots;
	 
    /// <summary>
    /// A slot leaves this set when its card's first callback runs.
    /// </summary>
    HashSet<GameObject> usedPivots = new HashSet<GameObject>();

    public void ShowTask(Task _taskInfo, Action _onDone)
    {
        // play sound
        SoundManager.Instance.PlaySound(SoundEvents.UI_NEW_TASK);

        GameObject pivotForShow = null;

        foreach (var pivot in taskPivots)
        {
            if (!usedPivots.Contains(pivot))
            {
                pivotForShow = pivot;
                usedPivots.Add(pivot);
                break;
            }
        }

        if (pivotForShow == null)
        {
            ResetPivots();
            // ResetPivots does not empty usedPivots, so this Add may find slot 0 already there.
            pivotForShow = taskPivots[0];
            usedPivots.Add(pivotForShow);
        }

        if (pivotForShow != null)
        {
            GameObject currentTaskInfo = taskInfoPrefab.InstantiateOnParent(pivotForShow.transform);
            currentTaskInfo.transform.position = tasksOrigin.position;

            var taskView = currentTaskInfo.GetComponent<TaskView>();
            taskView.Task = _taskInfo;

            var animInfo = currentTaskInfo.GetComponent<TaskAnimationInfo>();
            animInfo.ShowTask(
                Array.IndexOf(taskPivots, pivotForShow),
                () =>
                {
                    usedPivots.Remove(currentTaskInfo.transform.parent.gameObject);
                },
                () =>
                {
                    Destroy(currentTaskInfo);
                    _onDone?.SafeInvoke();
                });
        }
    }

    void ResetPivots()
    {
        // Copied first so the loop is not disturbed if killing an animation removes its slot from
        // usedPivots through the callback.
        var current = new List<GameObject>(usedPivots);

        foreach(var pivot in current)
        {
            TaskAnimationInfo task = pivot.GetComponentInChildren<TaskAnimationInfo>();
            task.Kill();
        }
    }
}
