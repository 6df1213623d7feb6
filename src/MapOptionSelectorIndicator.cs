/*
 * Shows a hint beside the skin selector on the first edit: the map is in its edit state, and the
 * edited item is Yard_Benches and not repaired. Enabling starts a coroutine that waits for the
 * item, then after 0.6 seconds shows the hint and subscribes. Picking an option hides the hint and
 * shows the done arrow five seconds later. A BtnDone click hides both, and disabling unsubscribes
 * and stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class MapOptionSelectorIndicator : MonoBehaviour
{

    /// <summary>
    /// Set only in the first-edit case; while it is null, SubscribeToButtons does nothing.
    /// </summary>
    MapOptionSelector optionSelector;

    Coroutine activateCoroutine;

    public GameObject pivot;
    public GameObject btnDone;
    public GameObject doneArrow;

    void OnEnable()
    {
        // Both start hidden on every enable, so an earlier hint does not stay visible.
        pivot.SetActive(false);
        doneArrow.SetActive(false);

        if (activateCoroutine == null)
        {
            activateCoroutine = StartCoroutine(ActivateCoroutine());
        }
    }

    private void OnDisable()
    {
        SubscribeToButtons(false);

        if (activateCoroutine != null)
        {
            StopCoroutine(activateCoroutine);
            activateCoroutine = null;
        }
    }

    void SubscribeToButtons(bool subscribe)
    {
        if (optionSelector != null)
        {
            if (subscribe)
            {
                optionSelector.OnOptionChanged += OptionSelector_OnOptionChanged;
                UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;
            }
            else
            {
                optionSelector.OnOptionChanged -= OptionSelector_OnOptionChanged;
                UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;
            }
        }
    }


    private void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button)
    {
        if (tag == "BtnDone")
        {
            if (activateCoroutine != null)
            {
                StopCoroutine(activateCoroutine);
            }
            pivot.SetActive(false);
            doneArrow.SetActive(false);
        }
    }

    private IEnumerator ActivateCoroutine()
    {
        if (SceneSingleton<MapFSM>.Instance != null && SceneSingleton<MapFSM>.Instance.fsm.currentState == SceneSingleton<MapFSM>.Instance.stateEdit)
        {
            CustomizableItem itemToEdit = null;
            // Polls once per frame until the edit state holds an item. The state itself is checked
            // only once, before this loop.
            while (itemToEdit == null)
            {
                itemToEdit = SceneSingleton<MapFSM>.Instance.stateEdit.itemToEdit;
                yield return null;
            }

            //check if it is the first Edit
            bool isFirstEdit = itemToEdit.name == "Yard_Benches" && !itemToEdit.IsRepaired;
            if (isFirstEdit)
            {
                optionSelector = SceneSingleton<MapFSM>.Instance.editUI.gameObject.GetComponentInChildren<MapOptionSelector>(true);


                yield return new WaitForSeconds(0.6f);
                pivot.SetActive(true);

                SubscribeToButtons(true);
            }
        }

        activateCoroutine = null;
    }

    private void OptionSelector_OnOptionChanged(MapOptionSelector selector)
    {
        // Only the first change while the hint is visible schedules the arrow, because the pivot
        // is hidden right away.
        if (pivot.activeSelf)
        {
            pivot.SetActive(false);

            this.DoAfterSeconds(5f, () =>
            {
                doneArrow.SetActive(true);
            });
        }
    }
}
