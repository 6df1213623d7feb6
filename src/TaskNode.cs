using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using XNode;
using System;

public class TaskNode : SequenceBaseNode {
  public Task task;

  protected override void PlayImp(Action _onComplete) {
    Action<Task> onCompleted = null;
    UnityAction<Scene> onSceneUnloaded = null;

    // Both handlers are declared as null first so that each lambda can unsubscribe itself and the
    // other.
    onCompleted = (_t) => {
      task.OnCompleted -= onCompleted;
      SceneManager.sceneUnloaded -= onSceneUnloaded;
      _onComplete.SafeInvoke();
    };

    task.OnCompleted += onCompleted;

    onSceneUnloaded = (scene) => {
      SceneManager.sceneUnloaded -= onSceneUnloaded;
      task.OnCompleted -= onCompleted;
    };

    SceneManager.sceneUnloaded += onSceneUnloaded;
  }

  public override bool Validate() {
    return base.Validate()
        && !String.IsNullOrEmpty(task.id)
        && !String.IsNullOrEmpty(task.areaRef)
        && Resources.Load<Sprite>(task.todoRes) != null;
  }
}
