/*
 * A task from a day graph. Its cost is in stars and can be overridden by the tweak
 * Task_{id}_Stars. Its sprites are loaded from Resources paths, and its text is localized by id.
 * Complete spends the stars and raises OnCompleted, which TaskNode waits on. AreaInfo collects the
 * child transforms under the PointsOfInterest and StartingPoints pivots of an area root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Task {

  public const string PointsOfInterestPivotName = "PointsOfInterest";
  public const string StartingPointsPivotName = "StartingPoints";

  [SceneComponentRef(typeof(Transform))]
  public string areaRef;

  public string id;

  [SerializeField]
  private int cost;
  
  [ResourcesPath(typeof(UnityEngine.Sprite))]
  public string todoRes;
  [ResourcesPath(typeof(UnityEngine.Sprite))]
  public string doneRes;
  private const string taskSpriteStrFormatter = "Tasks/{0}";

  public event Action<Task> OnCompleted;

  public int Cost {
    get {
      var ret = cost;
      var key = string.Format("Task_{0}_Stars", id);
      // The tweak value replaces the serialized cost when present. Otherwise the serialized cost
      // is used.
      if (TweaksSystem.Instance.intValues.ContainsKey(key)) {
        ret = TweaksSystem.Instance.intValues[key];
      }
      return ret;
    }
  }

  public Sprite sprite {
    get {
      return Resources.Load<Sprite>(todoRes);
    }
  }

  public Sprite spriteCompleted {
    get {
      if (doneRes != null)
        return Resources.Load<Sprite>(doneRes);
      else
        return null;
    }
  }

  public string Text {
    get {
      var key = string.Format("Task_{0}_text", id);
      return LocalizationManager.Instance.GetText(key);
    }
  }

  public bool CanBeCompleted() {
    return Cost <= ToscanaBlackboard.Instance.savegame.starsCount;
  }

  public bool Complete(bool _forced = false) {
    var ret = false;

    var savegame = ToscanaBlackboard.Instance.savegame;

    if (CanBeCompleted() || _forced) {
      
      // A forced completion may cost more than the player holds, so the result is clamped at zero;
      // 3 stars against a cost of 5 leaves 0.
      savegame.starsCount = Mathf.Max(0, savegame.starsCount - Cost);

      OnCompleted.SafeInvoke(this);
      ret = true;
    }

    // Returns false, spending nothing and raising no event, when the task is unaffordable and not
    // forced.
    return ret;
  }


  public class AreaInfo {
    public Transform[] startingPoints;
    public Transform[] pointsOfInterest;
    public string name;

    public AreaInfo(Transform _rootNode) {
      FillInfo(_rootNode, PointsOfInterestPivotName, ref pointsOfInterest);
      FillInfo(_rootNode, StartingPointsPivotName, ref startingPoints);
      name = _rootNode.name;
    }

    private void FillInfo(Transform _rootNode, string _pivotName, ref Transform[] _aggregate) {
      var pivot = _rootNode.Find(_pivotName);
      if (pivot != null) {
        var list = new List<Transform>(pivot.childCount);
        foreach (var child in pivot) {
          if (child != null) {
            list.Add(child as Transform);
          }
        }

        _aggregate = list.ToArray();
      } else {
        // When the pivot is missing, an error is logged and the array is left untouched.
        Debug.LogError(_pivotName + " not found");
      }
    }

  }
}
