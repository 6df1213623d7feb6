/*
 * Edit mode for one CustomizableItem, entered with the state to go back to. Enter shows the edit
 * UI and remembers the skin that was selected on entry. For an unrepaired item it starts the
 * preview from a related item's skin and locks the camera. While the edit UI is visible, only the
 * edited item's renderer in its group is shown. Done buys the displayed skin, or opens the store
 * if it cannot be bought. Cancel restores the entry skin. Both paths log analytics, select the
 * skin and then return to the previous state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapFSMStateEdit : FSM.State2Params<FSM.State, CustomizableItem> {
  public CustomizableItem itemToEdit {
    get;
    private set;
  }
  public GameObject btnDone;
  public GameObject btnCancel;

  private FSM.State prevState;
  private MapOptionSelector optionSelector;
  /// <summary>
  /// Index of the skin currently shown. EditUI_OnOptionChanged keeps it up to date, and Done uses
  /// it.
  /// </summary>
  private int itemIdx;
  /// <summary>
  /// Skin that was selected on entry. Cancel restores it, and analytics compares the final choice
  /// against it.
  /// </summary>
  private int cachedItemIdx;
  private int previewChangesCount;
  private float enterTimestamp;
  private bool isRepaired;
  

  public override void Enter(FSM.State _prevState, CustomizableItem _itemToEdit) {
    SoundManager.Instance.PlaySound(SoundEvents.MUSIC_SCENE_MAP_EDIT_MODE);

    enterTimestamp = Time.unscaledTime;
    
    prevState = _prevState;

    previewChangesCount = 0;

    var editUI = SceneSingleton<MapFSM>.Instance.editUI;
    editUI.SetActive(true);

    itemToEdit = _itemToEdit;
    cachedItemIdx = itemToEdit.SelectedSkinIdx;
    optionSelector = SceneSingleton<MapFSM>.Instance.editUI.gameObject.GetComponentInChildren<MapOptionSelector>(true);

    isRepaired = itemToEdit.IsRepaired;

    if (!isRepaired) {

      itemIdx = 0;

      var pivot = _itemToEdit.transform.FindParentRecursively("PointsOfInterest");
      var itemToEditParent = pivot.GetComponentsInChildren<CustomizableItem>();

      foreach (var item in itemToEditParent) {
        // A related item is a repaired, multi-skin item whose name is the edited name minus one
        // trailing character; for example, Bench matches Bench2. Its selected skin becomes the
        // first preview. If several items match, the last one wins.
        if (item.IsRepaired && item.HasMultipleSkins && _itemToEdit.name.StartsWith(item.name) && (_itemToEdit.name.Length - item.name.Length == 1)) {
          itemIdx = item.SelectedSkinIdx;
        }
      }

      itemToEdit.UpdateSkin(itemIdx, false);

    }


    optionSelector.cItem = itemToEdit;
    

    btnCancel.SetActive(isRepaired);


    // itemIdx is reset to whatever renderer is actually on display, because option changes track
    // this value.
    itemIdx = itemToEdit.DisplayingRendererIdx;
    HideOthersCustomizableInHierarchy(true);

    if (!isRepaired) {
      // The camera is locked only for unrepaired items. Exit unlocks under the same isRepaired
      // value, which is cached here, so a lock and its unlock always pair up.
      SceneSingleton<MapFSM>.Instance.cameraInputLock.Lock();
    }

    // The buttons stay disabled and events stay unsubscribed until the show animation ends, so
    // clicks made during the animation are ignored.
    var buttons = editUI.GetComponentsInChildren<UIButtonClick>();
    foreach (var button in buttons) {
      button.enabled = false;
    }

    var animator = SceneSingleton<MapFSM>.Instance.editUI.GetComponent<UIAnimations>();
    animator.PlayShowAnimation(
      () => {
        SubscribeToEvents(true);
        foreach (var button in buttons) {
          button.enabled = true;
        }
      }
    );

  }

  public override void Exit() {
    SceneSingleton<MapFSM>.Instance.editUI.SetActive(false);
    SubscribeToEvents(false);
    SoundManager.Instance.PlaySound(SoundEvents.MUSIC_SCENE_MAP);
    
    if (!isRepaired) {
      SceneSingleton<MapFSM>.Instance.cameraInputLock.Unlock(false);
    }
  }


  private void SubscribeToEvents(bool subscribe) {
    if (subscribe) {
      UIButtonClick.onAnyButtonClick += UIButtonClick_onAnyButtonClick;

      if (optionSelector != null) {
        optionSelector.OnOptionChanged += EditUI_OnOptionChanged;
      }
    } else {
      UIButtonClick.onAnyButtonClick -= UIButtonClick_onAnyButtonClick;

      if (optionSelector != null) {
        optionSelector.OnOptionChanged -= EditUI_OnOptionChanged;
      }
    }
  }

  private void HideOthersCustomizableInHierarchy(bool _hide) {

    var pivot = itemToEdit.rendererPivot.parent;

    var customizables = pivot.GetComponentsInChildren<CustomizableItem>();
    foreach (var c in customizables) {
      if (c != itemToEdit) {
        c.rendererPivot.gameObject.SetActive(!_hide);
      }
    }

  }

  void UIButtonClick_onAnyButtonClick(string tag, UIButtonClick button) {
    // Done does nothing while itemIdx is negative. When the skin cannot be purchased, the store
    // opens and the state stays in edit mode.
    if (tag == "BtnDone" && itemIdx >= 0) {
      if (itemToEdit.CanPurchaseSkin(itemIdx)) {
        PlayHideAnimation(itemIdx);
      } else {
        StorePopup.Show();
      }
    } else if (tag == "BtnCancel") {
      PlayHideAnimation(cachedItemIdx);
    }
  }

  private void PlayHideAnimation(int _selectedSkinIdx) {
    // Unsubscribing first means further clicks during the hide animation cannot start a second
    // hide.
    SubscribeToEvents(false);

    optionSelector.HideEconomyLabels();

    SceneSingleton<MapFSM>.Instance.editUI.GetComponent<UIAnimations>().PlayHideAnimation(
      () => {
        var timePassed = (int)((Time.unscaledTime - enterTimestamp)*1000);
        
        // Analytics is sent only when the final skin differs from the entry skin. IsRepaired is
        // read again here. A repaired item logs changeChoice. Otherwise firstChoice is queued on
        // the animation sequence player, but only while a graph is running.
        if (_selectedSkinIdx != cachedItemIdx) {
          
          var hasClickedContextualTask = itemToEdit.IsRepaired;
          if (hasClickedContextualTask) {
            var eventParams = new Dictionary<string, object>() {
              { "choiceEarlier", string.Format("{0}_{1}", cachedItemIdx, itemToEdit.name) },
              { "choiceLater", string.Format("{0}_{1}", _selectedSkinIdx, itemToEdit.name) },
              { "choiceItem", itemToEdit.name },
              { "resourceCostSC", itemToEdit.Cost(_selectedSkinIdx) },
              { "numberChanges", previewChangesCount },
              { "msSinceOpenChoice", timePassed },
            };
            Analytics.Instance.Log("changeChoice", eventParams);
          } else if (itemToEdit.HasMultipleSkins && SceneSingleton<MapFSM>.Instance.animationsSequencePlayer.CurrentGraph != null) {
            // send event only when we're in the context of a task
            var eventParams = new Dictionary<string, object>() {
              { "taskChoice", string.Format("{0}_{1}", _selectedSkinIdx, itemToEdit.name) },
              { "numberChanges", previewChangesCount },
              { "msSinceOpenChoice", timePassed },
            };
            SceneSingleton<MapFSM>.Instance.animationsSequencePlayer.EnqueueAction(() => {
              Analytics.Instance.Log("firstChoice", eventParams);
            });
          }

        }

        // Other items' renderers are shown again only after the skin selection finishes, and only
        // then does the state return.
        itemToEdit.SelectSkin(_selectedSkinIdx, true, () => {
          HideOthersCustomizableInHierarchy(false);
          BackToPrevState();
        });
      }
    );
  }

  private void BackToPrevState() {
    // The FSM may already have moved on during the animations. Returning only while this state is
    // current keeps it from overriding a newer state.
    if (fsm.currentState == this) {
      fsm.ChangeState(prevState);
    }
  }

  void EditUI_OnOptionChanged(MapOptionSelector optionSelector) {
    // Only real changes of the displayed renderer are counted. For example, picking options 0, 2,
    // 2 counts one change.
    if (itemIdx != itemToEdit.DisplayingRendererIdx) {
      previewChangesCount ++;
    }
    itemIdx = itemToEdit.DisplayingRendererIdx;
  }

}
