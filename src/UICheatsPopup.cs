/*
 * Lists every configured cheat as an editable item and applies them all on execute. Start clones
 * the template item once per ActionCheat and fills it with the current value through
 * GeneralCheatsActions.UpdateValue. CheatsExecute runs ExecuteAction on each item's text and
 * closes after 0.3 s. Show creates and displays the popup from its resource name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UICheatsPopup : Popup
{
    public Action onClose;
    public GameObject cheatItem;
    public GridLayoutGroup grid;
    public ActionsScriptableObject actionScriptableObj;
    private List<CheatItem> allCheatsItems = new List<CheatItem>();
    private GeneralCheatsActions cheatActions;

    void Start()
    {
        cheatActions = new GeneralCheatsActions();
        foreach (ActionCheat actCheat in actionScriptableObj.actionCheat)
        {
            // The node chooser is left out when the active scene is Map.
            if (actCheat.tagAction.Equals("chooseNode"))
            {
                if(SceneManager.GetActiveScene().name.Equals("Map"))
                    continue;
            }
            var clone = Instantiate(cheatItem, grid.transform);
            var itemScript = clone.GetComponent<CheatItem>();
            itemScript.itemName.text = actCheat.nameAction;
            itemScript.cheatTag = actCheat.tagAction;
            itemScript.ActivateInput(actCheat.cheatType);
            cheatActions.UpdateValue(actCheat,new GameObject[]{clone});
            allCheatsItems.Add(itemScript);
        }
        // The template is hidden after cloning, so only the generated items show.
        cheatItem.SetActive(false);
    }

    private void HideView(float delay = 0)
    {
        this.DoAfterSeconds(delay, () =>
        {
            PopupManager.Instance.Done(this, () =>
            {
                // onClose runs only after PopupManager has finished closing the popup.
                if (onClose != null)
                    onClose();
            });
        });

    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        switch (_buttonTag)
        {
            case "CheatsExecute":
                // Every item is applied, not just edited ones, so untouched fields rewrite the
                // values UpdateValue put there; unchanged coins, for example, are set to the same
                // amount.
                foreach (CheatItem citem in allCheatsItems)
                {
                    // Each item's tag came from this list in Start, so First finds a match.
                    var ac = actionScriptableObj.actionCheat.First(act => act.tagAction == citem.cheatTag);
                    cheatActions.ExecuteAction(ac, citem.itemText.text);
                }
                HideView(0.3f);
                break;
            case "close":
                HideView();
                break;
        }
    }

    public static void Show(Action _onClose = null)
    {
        var popupNode = PopupManager.CreatePopupFromName("Map/UICheatsPopup");
        var popup = popupNode.GetComponent<UICheatsPopup>();
        popup.onClose = _onClose;
        PopupManager.Instance.Show(popup, false);
    }
}
