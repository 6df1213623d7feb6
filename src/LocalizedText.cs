/*
 * Shows the localized text for key on the same object's TextMesh or, failing that, its UI Text.
 * Start picks the matching refresh method, subscribes it to OnLanguageChanged and fills the text
 * once; OnDestroy unsubscribes it.
 */
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

public class LocalizedText : MonoBehaviour
{
	public string key;
	public bool uppercase;

	private Component textComponent;
	private Action refreshFunction;


	void Start()
	{
		// Trimmed so stray spaces typed in the inspector don't break the lookup.
		key = key.Trim();
		textComponent = gameObject.GetComponent<TextMesh>();
		if (textComponent != null)
		{
			refreshFunction = RefreshTextMesh;
		}
		else
		{
			textComponent = gameObject.GetComponent<Text>();
			if (textComponent != null){
				refreshFunction = RefreshUIText;

     			Text uiText = (Text) textComponent;
                // Best fit may shrink longer translations from the authored font size down to 1
                // but never grow them.
                uiText.resizeTextForBestFit = true;
                uiText.resizeTextMaxSize    = uiText.fontSize;
                uiText.resizeTextMinSize    = 1;
			}
		}
			
		LocalizationManager.Instance.OnLanguageChanged += refreshFunction;
		refreshFunction();
	}

	void OnDestroy()
	{
		// Removes the handler so a language change no longer calls into this destroyed component.
		LocalizationManager.Instance.OnLanguageChanged -= refreshFunction;
	}

	void RefreshTextMesh()
	{
		TextMesh text = ((TextMesh)textComponent);

		string translated = LocalizationManager.Instance.GetText(key);
		if (uppercase)
		{
			// Applied after lookup, so a missing key shows the key itself in upper case.
			translated = translated.ToUpper();
		}
		text.text = translated;
	}

	void RefreshUIText()
	{
		Text text = ((Text)textComponent);

		string translated = LocalizationManager.Instance.GetText(key);
		if (uppercase)
		{
			translated = translated.ToUpper();
		}
		text.text = translated;
	}

}
