/*
 * Ends the current day. It locks camera input, hides the main UI and shows the curtain. After
 * timeToExit seconds it fades the music, advances the savegame to a new day and leaves through the
 * exit state, which reloads the Map scene. Exit releases the camera lock.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class MapFSMStateDayEnd : FSM.State {
  public float timeToExit = 3;

  public override void Enter() {
    base.Enter();

    SceneSingleton<MapFSM>.Instance.cameraInputLock.Lock();

    SceneSingleton<MapFSM>.Instance.mainUI.SetActive(false);
    
    // play a curtain animation
    var curtain = SceneSingleton<MapFSM>.Instance.curtainUI.GetComponentInChildren<UICurtain>(true);
    curtain.Show(null, 10.0f);
    
    fsm.DoAfterSeconds(timeToExit, () => {
      SoundManager.Instance.PlaySound(SoundEvents.MUSIC_FADE_OUT);

      var savegame = ToscanaBlackboard.Instance.savegame;
      savegame.NewDay();

      fsm.ChangeState<MapFSMStateExitPoint>(SceneSingleton<MapFSM>.Instance.stateExit, MapFSMStateExitPoint.Map);
    });
  }

  public override void Exit() {
    base.Exit();

    SceneSingleton<MapFSM>.Instance.cameraInputLock.Unlock(false);
  }

}
