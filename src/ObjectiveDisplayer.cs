/*
 * Shows how many of each win-condition objective are left, with one ObjectiveDisplayerItem per
 * child slot, and flies destroyed tiles into their slot. Awake fills each child transform with an
 * item and hides it. Setting winCondition reveals the slots it needs and sets their counts. When
 * subscribeToTileDestruction is on, each OnEndElementDestroy event reaches
 * Match3Tile_OnAnyTileDestroyed, which either starts FlyToObjective or schedules a plain refresh.
 * Tiles still in flight are counted in objectivesFlying and added to the condition's remaining
 * amount, so a slot's number changes as each tile lands.
 */
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveDisplayer : MonoBehaviour
{
    /// <summary>
    /// This curve sets the easing of the path tween in FlyToObjective.
    /// </summary>
    public AnimationCurve flyCurve;
    public GameObject objectiveDisplayerItemPrefab;
    public float flySpeed = 1.0f;
    /// <summary>
    /// Read only in OnEnable; OnDisable and OnDestroy unsubscribe whatever this value is.
    /// </summary>
    public bool subscribeToTileDestruction;

    protected int counter = 0;

    List<ObjectiveDisplayerItem> objectives = new List<ObjectiveDisplayerItem>();
    /// <summary>
    /// For each item, the number of tiles flying toward it: raised when a flight starts and lowered
    /// in that flight's completion callback.
    /// </summary>
    Dictionary<ObjectiveDisplayerItem, int> objectivesFlying = new Dictionary<ObjectiveDisplayerItem, int>();
    AbstractWinCondition _winCondition;


    /// <summary>
    /// Awake must already have run, and there must be at least as many items as conditions, because
    /// condition i is shown in item i. With three combined conditions, slots 0 to 2 become visible
    /// and the rest stay hidden. ConfigureDestroyNumber is called before GetObjectivesLeft so that
    /// the count read is the configured one.
    /// </summary>
    public AbstractWinCondition winCondition
    {
        get
        {
            return _winCondition;
        }
        set
        {
            _winCondition = value;
            if (winCondition is CombinedWinCondition)
            {
                CombinedWinCondition combinedCondition = winCondition as CombinedWinCondition;
                for (int i = 0; i < combinedCondition.Conditions.Count; i++)
                {
                    var objectiveCondition = combinedCondition.Conditions[i];
                    var currentObjective = objectives[i];

                    // The parent is the child slot that Awake hid, so this makes the slot visible.
                    currentObjective.transform.parent.gameObject.SetActive(true);
                    currentObjective.BoardElement = objectiveCondition.GetConditionTile();
                    objectiveCondition.ConfigureDestroyNumber();
                    currentObjective.UpdateDisplay(objectiveCondition.GetObjectivesLeft());
                }
            }
            else
            {
                AbstractWinCondition objectiveCondition = winCondition;

                objectives[0].transform.parent.gameObject.SetActive(true);
                objectives[0].BoardElement = objectiveCondition.GetConditionTile();
                objectiveCondition.ConfigureDestroyNumber();
                objectives[0].UpdateDisplay(objectiveCondition.GetObjectivesLeft());
            }
        }
    }

    void Awake()
    {
        // Each direct child becomes a slot: an item is created under it, and the slot stays hidden
        // until a win condition fills it.
        foreach (Transform child in transform)
        {
            GameObject go = objectiveDisplayerItemPrefab.InstantiateOnParent(child);
            objectives.Add(go.GetComponent<ObjectiveDisplayerItem>());
            go.name = "ObjectiveDestroyerItem";
            child.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        SubscribeToEvents(false);
    }

    void OnEnable()
    {
        // Subscribing on enable and unsubscribing on disable and destroy keeps a disabled
        // displayer from reacting to destroyed tiles.
        if (subscribeToTileDestruction)
        {
            SubscribeToEvents(true);
        }
    }

    void OnDisable()
    {
        SubscribeToEvents(false);
    }

    /// <summary>
    /// The shown value is what is left plus what is still flying; for example, 4 left and 2 in
    /// flight shows 6, and this falls to 5 as one tile lands.
    /// </summary>
    public void UpdateObjectiveDisplayerForElement(Match3BoardElement element, bool animated = false)
    {
        ObjectiveDisplayerItem item = ItemForBoardElement(element);
        if (item)
        {
            int currentAmount = CurrentAmountForElement(element);
            int flyingAmount = 0;
            if (objectivesFlying.ContainsKey(item))
            {
                flyingAmount = objectivesFlying[item];
            }
            item.UpdateDisplay(currentAmount + flyingAmount, animated);
        }
    }

    /// <summary>
    /// Returns true only for a non-null tile that is allowed to fly (a TC_DefaultTile or
    /// TC_TileDrop with flyToObjective cleared is refused; other DefaultTile types pass this check)
    /// and whose objective still has more than zero left.
    /// </summary>
    public bool ShouldFlyToObjective(DefaultTile tile)
    {
        if (tile == null)
        {
            return false;
        }

        if (tile is TC_DefaultTile && !((TC_DefaultTile)tile).flyToObjective
            || (tile is TC_TileDrop && !((TC_TileDrop)tile).flyToObjective))
        {
            return false;
        }

        var amount = CurrentAmountForElement(tile);
        return amount > 0;
    }

    /// <summary>
    /// A DefaultTile first matches by type and colour; failing that, its BoardPiece is matched by
    /// type alone. Any other element is matched by type only.
    /// </summary>
    private ObjectiveDisplayerItem ItemForBoardElement(Match3BoardElement element)
    {
        ObjectiveDisplayerItem item = null;
        if (element is DefaultTile)
        {
            DefaultTile defaultTile = element as DefaultTile;
            item = ItemForTile(defaultTile);
            if (item == null)
            {
                item = ItemForGenericElement(defaultTile.BoardPiece);
            }
        }
        else
        {
            item = ItemForGenericElement(element);
        }
        return item;
    }

    private ObjectiveDisplayerItem ItemForTile(DefaultTile tile)
    {
        ObjectiveDisplayerItem foundItem = null;
        if (tile != null)
        {
            foreach (ObjectiveDisplayerItem item in objectives)
            {
                // Types must be exactly the same, so subclasses do not match, and the first item
                // that matches wins.
                if (item != null && item.BoardElement != null && item.BoardElement.GetType() == tile.GetType())
                {
                    DefaultTile itemTile = item.BoardElement as DefaultTile;
                    if (itemTile != null && itemTile.TileColor == tile.TileColor)
                    {
                        foundItem = item;
                        break;
                    }
                }
            }
        }
        return foundItem;
    }

    private ObjectiveDisplayerItem ItemForGenericElement(Match3BoardElement boardElement)
    {
        ObjectiveDisplayerItem foundItem = null;
        if (boardElement != null)
        {
            foreach (ObjectiveDisplayerItem item in objectives)
            {
                if (item != null && item.BoardElement != null && item.BoardElement.GetType() == boardElement.GetType())
                {
                    foundItem = item;
                    break;
                }
            }
        }
        return foundItem;
    }

    private void SubscribeToEvents(bool subscribe)
    {
        if (subscribe)
        {
            Match3BoardElement.OnEndElementDestroy += Match3Tile_OnAnyTileDestroyed;
        }
        else
        {
            Match3BoardElement.OnEndElementDestroy -= Match3Tile_OnAnyTileDestroyed;
        }
    }

    private int CurrentAmountForElement(Match3BoardElement element)
    {
        int amount = 0;
        if (element is DefaultTile)
        {
            amount = CurrentAmountForTile(element as DefaultTile);
        }
        else
        {
            amount = CurrentAmountForGenericElement(element);
        }
        return amount;
    }

    private int CurrentAmountForTile(DefaultTile tile)
    {
        int result = 0;
        // The loop does not stop at the first match, so if several conditions match, the last
        // one's count is returned; no match returns 0.
        if (winCondition is CombinedWinCondition)
        {
            CombinedWinCondition combinedCondition = winCondition as CombinedWinCondition;
            for (int i = 0; i < combinedCondition.Conditions.Count; i++)
            {
                var currentObjective = combinedCondition.Conditions[i];
                // When the types are equal, the condition tile is the same DefaultTile type, so
                // the cast used to read TileColor is not null.
                if (currentObjective.GetConditionTile().GetType() == tile.GetType() && (currentObjective.GetConditionTile() as DefaultTile).TileColor == tile.TileColor)
                {
                    result = currentObjective.GetObjectivesLeft();
                }
            }
        }
        else
        {
            AbstractWinCondition objectiveCondition = winCondition;
            if (objectiveCondition.GetConditionTile().GetType() == tile.GetType() && (objectiveCondition.GetConditionTile() as DefaultTile).TileColor == tile.TileColor)
            {
                result = objectiveCondition.GetObjectivesLeft();
            }
        }
        return result;
    }

    private int CurrentAmountForGenericElement(Match3BoardElement element)
    {
        int result = 0;
        if (winCondition is CombinedWinCondition)
        {
            CombinedWinCondition combinedCondition = winCondition as CombinedWinCondition;
            for (int i = 0; i < combinedCondition.Conditions.Count; i++)
            {
                var currentObjective = combinedCondition.Conditions[i];
                if (currentObjective.GetConditionTile().GetType() == element.GetType())
                {
                    result = currentObjective.GetObjectivesLeft();
                }
            }
        }
        else
        {
            AbstractWinCondition objectiveCondition = winCondition;
            if (objectiveCondition.GetConditionTile().GetType() == element.GetType())
            {
                result = objectiveCondition.GetObjectivesLeft();
            }
        }
        return result;
    }

    /// <summary>
    /// Flies a copy of the tile's view from its board position to the target item, and leaves the
    /// tile's own view alone. The game logic counter is raised here and lowered only when the
    /// flight ends, so the two calls always come as a pair for each flight.
    /// </summary>
    public void FlyToObjective(ObjectiveDisplayerItem currentTargetPivot, DefaultTile tile, System.Action onDone = null)
    {
        Singleton<Match3BoardGameLogic>.Instance.IncrementCanWinLoseGame();

        SoundManager.Instance.PlaySound(SoundEvents.TILE_DESTROY_OBJECTIVE);

        Transform currentPivot = tile.view.transform.parent;

        // A new pivot object carries the copy, so rotation and scale tweens act on the pivot and
        // not on the copied view's own transform.
        Transform pivot = new GameObject("FlytoObjectivePivot").transform;
        View cloneView = Instantiate<View>(tile.view, pivot);
        if (cloneView.GetType().IsSubclassOf(typeof(TC_View)))
        {
            ((TC_View)cloneView).PrepareForFlyToObjective();
        }
        // The copy's sprites are moved to the "Default" sorting layer, and the pivot below is
        // moved to the UI layer, so the copy draws with the UI and not with the board.
        SpriteRenderer[] renderers = pivot.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.sortingLayerName = "Default";
        }

        // Converts the tile's board position into the UI layer's space, so the flight starts where
        // the tile appeared on screen.
        pivot.transform.position = ToscanaTools.ConvertPositionBetweenLayers(currentPivot.position, "BoardTile", "UI", 6.0f);
        pivot.transform.rotation = currentPivot.rotation;

        // Stops any tweens copied along with the view before it is re-parented and scaled to 1
        // over 0.3 s.
        cloneView.transform.DOKill();

        cloneView.transform.parent = pivot;
        cloneView.transform.localPosition = Vector3.zero;
        cloneView.transform.DOScale(1.0f, 0.3f);

        pivot.gameObject.ChangeLayerRecursively(LayerMask.NameToLayer("UI"));

        if (currentTargetPivot == null)
        {
            Debug.LogError("TargetPivot NOT found");
        }

        Vector3 startPosition = pivot.transform.position;
        Vector3 targetPosition = currentTargetPivot.transform.position;

        // The middle path point sits, in X and Y, 24% of the way from start to target (0.3 × 0.8),
        // then shifts sideways along (y, -x) and moves down and left by a random amount of up to
        // 0.5 each. For example, start (0,0) and target (10,0) put the XY base at (2.4,0).
        Vector3 middleFly = (targetPosition - startPosition) * 0.3f;
        Vector3 forward = Vector3.forward;
        // The pivot and all three path points are shifted by -3 on Z, so the whole flight happens
        // in that shifted plane.
        forward *= -3f;
        pivot.transform.position += forward;
        startPosition += forward;
        targetPosition += forward;
        middleFly += forward;
        var flyRandom = -1.2f;
        middleFly = startPosition + middleFly * 0.8f + new Vector3(middleFly.y, -middleFly.x, middleFly.z).normalized * flyRandom;
        middleFly += -Vector3.up * Random.Range(0f, 0.5f);
        middleFly += -Vector3.right * Random.Range(0f, 0.5f);

        float time = this.flySpeed;

        // Two yoyo loops of half the flight time each swing the pivot to 20 degrees on Z and back
        // over the full flight.
        TweenParams rotationParams = new TweenParams()
            .SetLoops(2, LoopType.Yoyo);

        Vector3 toRotation = pivot.eulerAngles;
        toRotation.z = 20; 

        pivot.DORotate(toRotation, time / 2).SetAs(rotationParams);

        Sequence sequence = DOTween.Sequence();
        // The pivot grows to 1.05 in 0.4 s, then shrinks to 0.85 over the rest of the flight; with
        // flySpeed 1 the shrink lasts 0.6 s.
        sequence.Append(pivot.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.4f));
        sequence.Append(pivot.DOScale(new Vector3(0.85f, 0.85f, 0.85f), time - 0.4f));
        sequence.Play();

        // A Catmull-Rom path through the three points, with a resolution of 10, starts after a 0.1
        // s delay. When it ends, the pivot is destroyed, onDone runs, and only then is the counter
        // lowered.
        pivot.DOPath(new Vector3[] { startPosition, middleFly, targetPosition }, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(flyCurve).OnComplete(() =>
        {
            GameObject.Destroy(pivot.gameObject);

            onDone.SafeInvoke();

            Singleton<Match3BoardGameLogic>.Instance.DecrementCanWinLoseGame();

        }).SetDelay(0.1f);
    }

    void Match3Tile_OnAnyTileDestroyed(Match3BoardElement element)
    {
        ObjectiveDisplayerItem item = ItemForBoardElement(element);
        if (item != null)
        {
            if (ShouldFlyToObjective(element as DefaultTile))
            {
                if (!objectivesFlying.ContainsKey(item))
                {
                    // A new entry starts at 0 so that the increment below has a key to add to.
                    objectivesFlying[item] = 0;
                }
                objectivesFlying[item] += 1;
                FlyToObjective(item, element as DefaultTile, () =>
                {
                    // The count is lowered before the refresh, so the redrawn number includes the
                    // tile that just landed, with the punch animation.
                    objectivesFlying[item] -= 1;
                    UpdateObjectiveDisplayerForElement(item.BoardElement, true);
                });
            }
            else
            {
                // Tiles that do not fly get a refresh 0.1 s later, without animation.
                this.DoAfterSeconds(0.1f, () =>
                {
                    UpdateObjectiveDisplayerForElement(item.BoardElement, false);
                });
            }
        }
    }
}
