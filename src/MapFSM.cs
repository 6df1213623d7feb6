/*
 * Central controller for the map scene. It holds the FSM component, every map state object and the
 * UI roots those states show and hide, and states reach all of it through the singleton instance.
 * Awake creates the FSM and ties the camera input lock to the drag camera. Start hides the main,
 * edit, dialog options and minigames UI, then enters stateEnter and hides the album button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapFSM : SceneSingleton<MapFSM> {

  public FSM fsm;
  public Camera uiCamera;
  public MapFSMStateEnter stateEnter;
  public MapFSMStateDailyReward stateDailyReward;
  public MapFSMStateIdle stateIdle;
  public MapFSMStateEdit stateEdit;
  public MapFSMStateSequence stateSequence;
  public MapFSMStateDayEnd stateDayEnd;
  public MapFSMStateExit stateExit;
  [Header("- UI References - ")]
  public GameObject mainUI;
  public GameObject mainUIBtnAlbum;
  public GameObject editUI;
  public GameObject newDayUI;
  public GameObject curtainUI;
  public GameObject dialogOptionsUI;
  public GameObject minigamesUI;

  public DaySequencePlayer daySequencePlayer;
  public SequencePlayer animationsSequencePlayer;
  public Match3Engine.LockCounter cameraInputLock;

  public Dictionary<Transform, Task.AreaInfo> areaInfos = new Dictionary<Transform, Task.AreaInfo>();

  public bool enableAutoShowPopups;
  
  private void Awake() {

    fsm = gameObject.AddComponent<FSM>();

    enableAutoShowPopups = true;

    DragableCamera dragableCamera = GameObject.FindObjectOfType<DragableCamera>();

    // Turns the drag camera off while locked and back on when unlocked. The null check covers a
    // scene where FindObjectOfType finds no DragableCamera.
    Action<bool> lockInputs = (_lock) => {
      if (dragableCamera != null) {
        dragableCamera.enabled = !_lock;
      }
    };
    cameraInputLock.OnLocked += (_lock) => {
      lockInputs.Invoke(true);
    };
    cameraInputLock.OnUnlocked += (_lock) => {
      lockInputs.Invoke(false);
    };
  }

  private void Start() {
    var mainUITransform = GameObject.Find("MapUI").transform;

    if (uiCamera == null) {
      Debug.LogWarning("uiCamera not assigned in MapFSM");
      // Fallback: searches the MapUI hierarchy for a child named UICamera.
      uiCamera = mainUITransform.FindRecursively("UICamera").GetComponent<Camera>();
    }

    mainUI.SetActive(false);
    editUI.SetActive(false);
    dialogOptionsUI.SetActive(false);
    minigamesUI.SetActive(false);
    
    fsm.ChangeState(stateEnter);

    mainUIBtnAlbum.SetActive(false);
  }

  public void PlayNextLevel() {
	  fsm.ChangeState<MapFSMStateExitPoint>(MapFSM.Instance.stateExit, MapFSMStateExitPoint.Game);
	}
}
