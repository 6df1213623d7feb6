using UnityEngine;
using UnityEngine.EventSystems;

public class DragCorrector : MonoBehaviour
{
    // Our tweaks do not work with the distinct screen densities that Unity has, so we should use pixelDragThreshold as reference
    void Start()
    {
        EventSystem eventSystem = GetComponent<EventSystem>();
        if (eventSystem != null)
        {
            // Scales by dpi/160, so 10px at 320dpi becomes 20px; Max keeps the value from dropping
            // on low-density screens.
            eventSystem.pixelDragThreshold = Mathf.Max(eventSystem.pixelDragThreshold, (int) (eventSystem.pixelDragThreshold * Screen.dpi / 160f));
        }

        DragRecognizer dragRecognizer = GetComponent<DragRecognizer>();
        if (dragRecognizer != null)
        {
            dragRecognizer.MoveTolerance = Mathf.Max(dragRecognizer.MoveTolerance, (int) (dragRecognizer.MoveTolerance * Screen.dpi / 160f));
        }

        var tapRecognizer = GetComponent<TapRecognizer>();
        if (tapRecognizer != null && dragRecognizer != null)
        {
            // The tap tolerance follows the drag tolerance, so a movement too small to be a drag
            // still counts as a tap.
            tapRecognizer.MoveTolerance = dragRecognizer.MoveTolerance;
        }
    }
}
