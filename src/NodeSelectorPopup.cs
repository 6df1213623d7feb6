/*
 * Edits a day_nodes string in two input fields and passes the rejoined string to a callback once
 * the popup has closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NodeSelectorPopup : Popup
{
    public Action<string> onClose;
    public List<InputField> items;
    public static void Show(string info, Action<string> _onClose = null) {
		var popupNode = PopupManager.CreatePopupFromName("Map/UICheatsNodeSelectorPopup");
		var popup = popupNode.GetComponent<NodeSelectorPopup>();
		popup.onClose = _onClose;
        popup.items[0].text = string.Empty;
        popup.items[1].text = string.Empty;
        // Expects at least two fields. Null or empty info leaves both blank, while 3_a fills 3 and
        // a.
        if (!string.IsNullOrEmpty(info))
        {
            var res = info.Split('_');
            popup.items[0].text = res[0];
            popup.items[1].text = res.Length > 1 ? res[1] : string.Empty;
        }
		
		PopupManager.Instance.Show(popup, false);
	}

	public override void OnPopupPanelButtonClick(string _buttonTag)
	{
		if (_buttonTag.Equals("close"))
		{
            // Rejoins with an underscore even when a field is empty. For example, 3 and blank give
            // 3_, which the chooseNode format splits back into day 3 with empty nodes.
            string res = $"{items[0].text}_{items[1].text}";

            PopupManager.Instance.Done(this, () =>
            {
                onClose.SafeInvoke(res);
            });
        }
	}
}
