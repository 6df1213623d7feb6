using System;

/// <summary>
/// A step that shows a task's card on the map; it completes when the card has gone.
/// </summary>
public class ShowTaskNode : SequenceBaseNode
{
    public TaskNode taskNode;

    protected override void PlayImp(Action _onComplete)
    {
        UnityEngine.Object.FindObjectOfType<MapTasks>().ShowTask(taskNode.task, _onComplete);
    }
}
