/// <summary>
/// The popup shown when a task is completed; its Reward_UI child shows the reward, and close
/// closes it.
/// </summary>
public class UITaskCompletedPopup : Popup
{
    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "close")
        {
            PopupManager.Instance.Done(this, null);
        }
    }
}
