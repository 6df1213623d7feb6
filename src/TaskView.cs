/*
 * Fills a task card: assigning Task writes its text, sprite and cost, and null clears them.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskView : MonoBehaviour
{
    public Text taskDescription;
    public Text taskCost;
    public Image taskImage;

    [Header("TaskPopup")]
    public GameObject btnWithCost;
    public GameObject btnWithOutCost;

    Task task;

    /// <summary>
    /// taskCost and both buttons are optional. Example: a cost of 0 or less shows btnWithOutCost
    /// and hides btnWithCost, while a cost of 5 does the opposite. Assigning null leaves the
    /// buttons as they were.
    /// </summary>
    public Task Task
    {
        get
        {
            return task;
        }
        set
        {
            task = value;

            if (task == null)
            {
                taskDescription.text = string.Empty;
                taskImage.sprite = null;
                if (taskCost != null)
                {
                    taskCost.text = string.Empty;
                }
            }
            else
            {
                taskDescription.text = task.Text;
                taskImage.sprite = task.sprite;
                if (taskCost != null)
                {
                    taskCost.text = task.Cost.ToString();
                }

                if (btnWithCost != null && btnWithOutCost != null)
                {
                    bool hasNotCost = task.Cost <= 0;

                    btnWithCost.SetActive(!hasNotCost);
                    btnWithOutCost.SetActive(hasNotCost);
                }
            }
        }
    }

}
