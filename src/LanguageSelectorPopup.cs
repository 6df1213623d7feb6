/*
 * Shows a popup with one cloned button per configured language and reports the chosen
 * SystemLanguage to a callback. Show builds the buttons from a template that it then hides. A
 * click whose tag names a listed language invokes onClose and then closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{
    public Image flag;
    public Text countryText;
    public SystemLanguage language;
}

public class LanguageSelectorPopup : Popup
{
    public Action<SystemLanguage> onClose;

    public LanguageButton languageBtn;
    public GridLayoutGroup grid;
    public ActionsScriptableObject actionScriptableObj;
    
    
	public static void Show(Action<SystemLanguage> _onClose = null) {
		var popupNode = PopupManager.CreatePopupFromName("Map/UICheatsLanguageSelectorPopup");
		var popup = popupNode.GetComponent<LanguageSelectorPopup>();
		popup.onClose = _onClose;
		
		GameObject instance = null;
		foreach (Languages lang in popup.actionScriptableObj.languages)
		{
			// The template is cloned for each entry and renamed to the language name, the same
			// text the click handler compares tags against.
			instance = Instantiate(popup.languageBtn.gameObject, popup.grid.transform);
			var langButton = instance.GetComponent<LanguageButton>();
			langButton.flag.sprite = lang.flag;
			langButton.countryText.text = lang.language.ToString();
			langButton.language = lang.language;
			instance.name = lang.language.ToString();
		}

		// The template stays in the grid but hidden, so only the clones show.
		popup.languageBtn.gameObject.SetActive(false);

		PopupManager.Instance.Show(popup, false);
	}

	public override void OnPopupPanelButtonClick(string _buttonTag) {
		if (_buttonTag.Equals("close"))
		{
			HideView();
		}
		else
		{
			foreach (Languages lang in actionScriptableObj.languages)
			{
				// Matches on the enum name, e.g. French. Unmatched tags do nothing, and the 0.2 s
				// close delay starts after the callback.
				if (_buttonTag.Equals(lang.language.ToString()))
				{
					onClose.SafeInvoke(lang.language);
					HideView(0.2f);
					break;
				}
			}
		}
	}

	private void HideView( float delay = 0)
	{
		this.DoAfterSeconds(delay, () =>
		{
			PopupManager.Instance.Done(this, () =>
			{
			});
		});

	}
}
