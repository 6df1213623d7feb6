/*
 * Routes clicks from any UIButtonClick by id: one id starts the automated playthrough, one opens
 * the cheats popup and one loads the Home scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAutomationScene : MonoBehaviour
{
    public UIAutomationPlayNormal automatorPlayNormal;

    private void Awake()
    {
        // The event is static, so it is removed in OnDestroy; otherwise it would keep calling this
        // destroyed component.
        UIButtonClick.onAnyButtonClick += UiButtonClickOnOnAnyButtonClick;
    }

    private void OnDestroy()
    {
        UIButtonClick.onAnyButtonClick -= UiButtonClickOnOnAnyButtonClick;
    }

    private void UiButtonClickOnOnAnyButtonClick(string id, UIButtonClick button)
    {
        if (id == "AutomatorPlayNormal")
        {
            automatorPlayNormal.StartTest();            
        }
        else if (id == "OpenCheats")
        {
            UICheatsPopup.Show(null);
        }
        else if (id == "RunNormal")
        {
            SceneLoader.LoadScene("Home", false, null);
        }
    }
}
