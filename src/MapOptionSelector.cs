/*
 * Shows one button per skin of a customizable item, one under each child pivot, and keeps a notes
 * panel (price, title, long description, preview) in step with the chosen skin. Assigning cItem
 * builds the buttons and fills the notes for the item's displayed skin. Clicks arrive through the
 * static UIButtonClick.onAnyButtonClick event. A click whose tag equals the item's name selects
 * the pivot holding the button, applies that skin and raises OnOptionChanged. Disabling destroys
 * the spawned buttons, so the next assignment starts from empty pivots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapOptionSelector : MonoBehaviour
{

    public GameObject buttonTemplatePrefab;

    [Header("- Notes -")]
    public GameObject goNotes;
    public GameObject goNotesCost;
    public Text notesPrice;
    public Text notesItemTitle;
    public Text notesItemLongDescription;
    public Image notesItemImage;

    /// <summary>
    /// Raised after a click has applied a new skin to cItem, passing this selector.
    /// </summary>
    public event Action<MapOptionSelector> OnOptionChanged;

    CustomizableItem _cItem;

    /// <summary>
    /// Each assignment adds a new button under every pivot, and only OnDisable removes them. The
    /// setter expects Awake to have filled allPivots.
    /// </summary>
    public CustomizableItem cItem
    {
        get
        {
            return _cItem;
        }
        set
        {
            _cItem = value;
            UpdateSelector();
        }
    }

    /// <summary>
    /// The direct children in hierarchy order; a pivot's index is the skin index its button stands
    /// for.
    /// </summary>
    List<GameObject> allPivots;

    void Awake()
    {
        SubscribeToEvents(true);
        allPivots = new List<GameObject>();
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            allPivots.Add(gameObject.transform.GetChild(i).gameObject);
        }
    }

    private void OnDisable()
    {
        if (allPivots != null)
        {
           foreach(GameObject go in allPivots)
            {
                // Destroy takes effect at the end of the frame, so childCount stays steady while
                // this loop runs.
                for (int i = 0; i < go.transform.childCount; i++)
                {
                    Destroy(go.transform.GetChild(i).gameObject);
                }
            }
        }
    }

    void OnDestroy()
    {
        SubscribeToEvents(false);
    }

    void SubscribeToEvents(bool subscribe)
    {
        if (subscribe)
        {
            UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
        }
        else
        {
            UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
        }
    }

    void UpdateSelector()
    {
        for (int i = 0; i < allPivots.Count; i++)
        {
            GameObject pivot = allPivots[i];
            // The click handler later reaches a pivot's button through GetChild(0) and finds the
            // clicked pivot as that button's parent.
            MapCustomizableItemButton itemButton = buttonTemplatePrefab.InstantiateOnParent(pivot.transform).GetComponent<MapCustomizableItemButton>();
            itemButton.gameObject.name = cItem.name;
            itemButton.icon.sprite = cItem.GetSkinPreview(i);

            // Example: item Yard_Benches at i = 1 gives the key YARD_BENCHES_1, and
            // YARD_BENCHES_1_LONG_DESCRIPTION for the long text.
            string itemIdx = string.Format("{0}_{1}", cItem.name, i).ToUpper();
            itemButton.SetEconomyMode(cItem.Cost(i), itemIdx);

            // The price is set only on the pass for the selected skin, so the notes show the cost
            // of the selected pivot.
            if (cItem.DisplayingRendererIdx == i)
                notesPrice.text = cItem.Cost(i).ToString();

            // A repaired item owns its selected skin, so the cost panel stays hidden.
            if (cItem.DisplayingRendererIdx == i)
                goNotesCost.SetActive(cItem.Cost(i) > 0 && !_cItem.IsRepaired);

            // Only the pivot whose index equals DisplayingRendererIdx is marked selected and fills
            // the notes. If no index matches, the notes keep their earlier contents.
            bool reportSkinAsSelected = cItem.DisplayingRendererIdx == i;
            itemButton.SetSelectedMode(reportSkinAsSelected, _cItem.IsRepaired);

            if (reportSkinAsSelected)
            {
                notesItemTitle.text = LocalizationManager.Instance.GetText(itemIdx);
                notesItemLongDescription.text = LocalizationManager.Instance.GetText(string.Format("{0}_LONG_DESCRIPTION", itemIdx));
                // set the image on the notes
                notesItemImage.sprite = cItem.GetSkinPreview(i);
            }
        }

    }

    /// <summary>
    /// Expects UpdateSelector to have placed a button under each pivot, since
    /// GetComponentInChildren returns null otherwise.
    /// </summary>
    public void HideEconomyLabels()
    {
        for (int i = 0; i < allPivots.Count; i++)
        {
            GameObject pivot = allPivots[i];
            MapCustomizableItemButton itemButton = pivot.GetComponentInChildren<MapCustomizableItemButton>();
            itemButton.SetSelectedMode(false, false);
        }
    }

    private void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
    {
        if (cItem != null)
        {
            if (tag.Equals(cItem.name))
            {
                GameObject transformParent = button.gameObject.transform.parent.gameObject;
                for (int i = 0; i < allPivots.Count; i++)
                {
                    GameObject pivot = allPivots[i];
                    pivot.transform.GetChild(0).gameObject.GetComponent<MapCustomizableItemButton>().SetSelectedMode(false, _cItem.IsRepaired);
                }
                for (int i = 0; i < allPivots.Count; i++)
                {
                    GameObject pivot = allPivots[i];
                    if (pivot == transformParent)
                    {
                        pivot.transform.GetChild(0).gameObject.GetComponent<MapCustomizableItemButton>().SetSelectedMode(true, _cItem.IsRepaired);

                        notesPrice.text = cItem.Cost(i).ToString();
                        goNotesCost.SetActive(cItem.Cost(i) > 0);

                        string itemIdx = string.Format("{0}_{1}", cItem.name, i).ToUpper();

                        notesItemTitle.text = LocalizationManager.Instance.GetText(itemIdx);
                        notesItemLongDescription.text = LocalizationManager.Instance.GetText(string.Format("{0}_LONG_DESCRIPTION", itemIdx));
                        notesItemImage.sprite = cItem.GetSkinPreview(i);

                        // Applies skin i, then notifies listeners. Break ends the search because a
                        // button has only one parent.
                        cItem.UpdateSkin(i, true);
                        OnOptionChanged?.SafeInvoke(this);
                        break;
                    }
                }
            }
        }
    }
}
