using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The badge on the tasks button: how many of the open tasks the player's stars can pay for.
/// </summary>
public class UITasksBadge : MonoBehaviour
{
    public GameObject badge;
    public Text count;

    public void UpdateBadge()
    {
        var payable = SceneSingleton<MapFSM>.Instance.daySequencePlayer.GetOpenTasks().Count(node => node.task.CanBeCompleted());
        badge.SetActive(payable > 0);
        count.text = payable.ToString();
    }
}
