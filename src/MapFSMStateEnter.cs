/*
 * Entry state of the map. It loads the map sound bank, plays the music and loads the current day's
 * DayGraph from Resources; day 7 loads Day_0007. It builds an AreaInfo for every task area. It
 * then turns the saved open node GUIDs into node indices and picks the next step from them. A new
 * day with no saved progress shows NewDayUI, then runs the sequence. An empty saved list goes to
 * day end. Otherwise the sequence resumes. A missing graph goes straight to the daily reward.
 */
using DG.Tweening;
using UnityEngine;
using XNode;
using System.Linq;

[System.Serializable]
public class MapFSMStateEnter : FSM.State {
  public override void Enter() {
    base.Enter();

    var wwisesm = SoundManager.Instance as WWiseSoundManager;
    wwisesm.LoadBankAsync(SoundEvents.BANK_MAP);

    SoundManager.Instance.PlaySound(SoundEvents.MUSIC_SCENE_MAP);

    var tGame = ToscanaBlackboard.Instance;
    var levelID = tGame.savegame.CurrentDay;
    var day = string.Format("Day_{0}", levelID.ToString().PadLeft(4, '0'));

    var seqGraph = Resources.Load<DayGraph>(day);
    // An empty string is stored when no graph exists for the day.
    tGame.savegame.chapterMd5 = seqGraph != null ? seqGraph.fileMd5 : string.Empty;

    CheckAutoshowTasks();

    if (seqGraph != null) {

      var tasks = seqGraph.nodes
          .Where(n => n is TaskNode)
          .Select(n => (n as TaskNode).task)
          .ToArray();
      foreach (var task in tasks) {
        if (!string.IsNullOrEmpty(task.areaRef)) {
          var area = UniqueIdManager.Instance[task.areaRef];
          // Each area transform gets only one AreaInfo, even when several tasks share it.
          if (area != null && !SceneSingleton<MapFSM>.Instance.areaInfos.ContainsKey(area)) {
            SceneSingleton<MapFSM>.Instance.areaInfos[area] = new Task.AreaInfo(area);
          }
        }
      }

      int[] openNodes = null;
      if (ToscanaBlackboard.Instance.savegame.OpenNodesIDs != null) {
        openNodes = new int[ToscanaBlackboard.Instance.savegame.OpenNodesIDs.Count];

        for (var i = 0; i < openNodes.Length; i++) {
          for (var j = 0; j < seqGraph.nodes.Count; j++) {
            // A GUID with no matching node leaves its entry at the array default of 0.
            if ((seqGraph.nodes[j] as SequenceBaseNode).NodeGuid == ToscanaBlackboard.Instance.savegame.OpenNodesIDs[i]) {
              openNodes[i] = j;
              break;
            }
          }
        }
      }

      // On day 0, when nothing is saved, the else branch runs the sequence from the start without
      // showing NewDayUI.
      if (levelID > 0 && openNodes == null) {
        var newDayUI = SceneSingleton<MapFSM>.Instance.newDayUI.GetComponent<NewDayUI>();
        newDayUI.Show(() => {
          // At the first start of each day, play the DaySequence (if there's one)
          SceneSingleton<MapFSM>.Instance.daySequencePlayer.Run(seqGraph, openNodes);
        });
      } else if (openNodes != null && openNodes.Length == 0) {
        fsm.ChangeState(SceneSingleton<MapFSM>.Instance.stateDayEnd);
      } else {

        SceneSingleton<MapFSM>.Instance.daySequencePlayer.Run(seqGraph, openNodes);

        // Running the sequence can change the state itself. The camera move and the daily reward
        // step happen only if this state is still current.
        if (SceneSingleton<MapFSM>.Instance.fsm.currentState == this) {
          var MC = CharactersCache.Instance.MainCharacter();
          if (MC != null) {
            var MCFreeWalk = MC.GetComponentInChildren<FreeWalk>(true);
            MCFreeWalk.FindInitialPosition();

            Camera.main.GetComponent<MapCamera>().MoveToTarget(MCFreeWalk.transform.position, 0f, 80.0f, Ease.InOutQuad);
          }

          fsm.ChangeState(SceneSingleton<MapFSM>.Instance.stateDailyReward);
        }
      }
    } else {
      fsm.ChangeState(SceneSingleton<MapFSM>.Instance.stateDailyReward);
    }
  }

  private void CheckAutoshowTasks() {
    if (ToscanaBlackboard.Instance.savegame.CurrentDay == 0) {
      SceneSingleton<MapFSM>.Instance.stateIdle.autoshowTasksPopup = true;
    }
  }
}
