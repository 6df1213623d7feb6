/*
 * Enables this object in Awake only when the saved current day falls in the inclusive range
 * fromChapter to toChapter, where toChapter -1 means no upper bound.
 */
using UnityEngine;

public class ActivateOnChapter : MonoBehaviour {

    public int fromChapter = 0;
    public int toChapter = -1;

    void Awake () {

        int currentChapter = ToscanaBlackboard.Instance.savegame.CurrentDay;
        bool activate = false;

        if (currentChapter >= fromChapter)
        {
            if (currentChapter <= toChapter || toChapter == -1)
            {
                activate = true;
            }
        }

        gameObject.SetActive(activate);
    }	
}
