using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skin's button in the edit state: its picture, its name and its price. The price shows on the
/// selected button of an item not yet repaired.
/// </summary>
[RequireComponent(typeof(UIButtonClick))]
public class MapCustomizableItemButton : MonoBehaviour
{
    public Image icon;
    public Text nameLabel;
    public Text costLabel;
    public GameObject costPivot;
    public GameObject selectedMark;

    private int cost;

    public void SetEconomyMode(int _cost, string _nameKey)
    {
        cost = _cost;
        costLabel.text = _cost.ToString();
        nameLabel.text = LocalizationManager.Instance.GetText(_nameKey);
    }

    public void SetSelectedMode(bool _selected, bool _repaired)
    {
        selectedMark.SetActive(_selected);
        costPivot.SetActive(_selected && !_repaired && cost > 0);
    }
}
