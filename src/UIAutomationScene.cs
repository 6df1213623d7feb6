using UnityEngine;
using UnityEngine.UI;

public class UIAutomationScene : MonoBehaviour
{
    public UIAutomationPlayNormal automatorPlayNormal;

    private void Awake()
    {
        UIButtonClick.onAnyButtonClick += UiButtonClickOnOnAnyButtonClick;
    }

    private void OnDestroy()
    {
        UIButtonClick.onAnyButtonClick -= UiButtonClickOnOnAnyButtonClick;
    }

    /// <summary>
    /// Reacts to buttons by their id, which is the GameObject name unless id is set.
    /// </summary>
    private void UiButtonClickOnOnAnyButtonClick(string arg1, UIButtonClick arg2)
    {
        if (arg1 == "AutomatorPlayNormal")
        {
            automatorPlayNormal.StartTest();            
        }
        else if (arg1 == "OpenCheats")
        {
            UICheatsPopup.Show(null);
        }
        else if (arg1 == "RunNormal")
        {
            SceneLoader.LoadScene("Home", false, null);
        }
    }
}
