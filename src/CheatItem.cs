using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the cheats popup: the cheat's name and the field for its value; itemText is the text
/// the field shows. On a selector row the value is picked in the node or language selector that
/// its selectorButton opens.
/// </summary>
public class CheatItem : MonoBehaviour
{
    public Text itemName;
    public InputField input;
    public Text itemText;
    public string cheatTag;
    public UIButtonClick selectorButton;

    private ActionCheat.CheatType cheatType;

    public void ActivateInput(ActionCheat.CheatType _type)
    {
        cheatType = _type;
        // The row is named after its cheat, so each row can be told apart.
        gameObject.name = cheatTag;
        input.contentType = _type == ActionCheat.CheatType.Number ? InputField.ContentType.IntegerNumber : InputField.ContentType.Standard;

        bool selector = _type == ActionCheat.CheatType.NodeSelector || _type == ActionCheat.CheatType.LanguageSelector;
        selectorButton.gameObject.SetActive(selector);
        if (selector)
        {
            selectorButton.onClick += OnSelectorClick;
        }
    }

    public void ChangeInputFielText(string _text)
    {
        input.text = _text;
    }

    private void OnSelectorClick(string _id, UIButtonClick _button)
    {
        if (cheatType == ActionCheat.CheatType.NodeSelector)
        {
            NodeSelectorPopup.Show(itemText.text, ChangeInputFielText);
        }
        else
        {
            LanguageSelectorPopup.Show(_language => ChangeInputFielText(_language.ToString()));
        }
    }
}
