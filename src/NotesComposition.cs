/*
 * Sets the layout group's top padding to one value while enabled and to another while disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotesComposition : MonoBehaviour
{
    public LayoutGroup layoutGroup;
    public int paddingTopEnabled;
    public int paddingTopDisabled = 10;

    private void OnEnable()
    {
        layoutGroup.padding.top = paddingTopEnabled;
    }

    private void OnDisable()
    {
        layoutGroup.padding.top = paddingTopDisabled;
    }

}
