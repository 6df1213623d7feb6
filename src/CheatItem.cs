using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the cheats popup: the cheat's name and the field for its value; itemText is the text
/// the field shows.
/// </summary>
public class CheatItem : MonoBehaviour
{
    public Text itemName;
    public InputField input;
    public Text itemText;
    public string cheatTag;

    public void ActivateInput(ActionCheat.CheatType _type)
    {
        input.contentType = _type == ActionCheat.CheatType.Number ? InputField.ContentType.IntegerNumber : InputField.ContentType.Standard;
    }

    public void ChangeInputFielText(string _text)
    {
        input.text = _text;
    }
}
