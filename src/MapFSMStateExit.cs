/*
 * Leaves the map by loading the Game, Home or Map scene chosen by the exit point; other values
 * load nothing. Exit unloads the map sound bank that the enter state loaded.
 */
using System;
using DG.Tweening;
using UnityEngine;


[Serializable]
public class MapFSMStateExit : FSM.State1Param<MapFSMStateExitPoint> {

  public override void Enter(MapFSMStateExitPoint exitPoint) {
    if (exitPoint == MapFSMStateExitPoint.Game) {
      SceneLoader.LoadScene("Game");
    } else if (exitPoint == MapFSMStateExitPoint.Home) {
      SceneLoader.LoadScene("Home");
    } else if (exitPoint == MapFSMStateExitPoint.Map) {
      SceneLoader.LoadScene("Map");
    }
  }

  public override void Exit() {
    base.Exit();

    var wwisesm = SoundManager.Instance as WWiseSoundManager;
    wwisesm.UnloadBank(SoundEvents.BANK_MAP);
  }
}
