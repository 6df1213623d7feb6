using System;
using UnityEngine;

/// <summary>
/// The day's open tasks, one card each from the template. A card's buttons are named by its task's
/// id and answer with it: the popup closes and hands the id on.
/// </summary>
public class TasksPopup : Popup
{
    public TaskView taskViewTemplate;

    private Action<string> onTaskSelected;
    private Action onClose;

    void Start()
    {
        taskViewTemplate.gameObject.SetActive(false);
        foreach (var node in SceneSingleton<MapFSM>.Instance.daySequencePlayer.GetOpenTasks())
        {
            var view = taskViewTemplate.gameObject.InstantiateOnParent(taskViewTemplate.transform.parent).GetComponent<TaskView>();
            view.name = "Task_" + node.task.id;
            view.Task = node.task;
            foreach (var button in view.GetComponentsInChildren<PopupButton>(true))
            {
                button.id = node.task.id;
                button.name = node.task.id;
            }
            view.gameObject.SetActive(true);
        }
    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "close")
        {
            PopupManager.Instance.Done(this, () => onClose.SafeInvoke());
        }
        else
        {
            PopupManager.Instance.Done(this, () => onTaskSelected.SafeInvoke(_buttonTag));
        }
    }

    public static void Show(Action<string> _onTaskSelected, UIButtonClick _source, Action _onClose = null)
    {
        var popup = PopupManager.CreatePopupFromName("Map/TasksPopup").GetComponent<TasksPopup>();
        popup.onTaskSelected = _onTaskSelected;
        popup.onClose = _onClose;
        PopupManager.Instance.Show(popup);
    }
}
