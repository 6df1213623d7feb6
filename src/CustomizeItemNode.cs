using System;

/// <summary>
/// A step of a sequence where the player chooses the skin of an item of the map: the map goes to
/// the edit state for the item, returning to the sequence state, and the step completes the frame
/// after the edit state is left.
/// </summary>
public class CustomizeItemNode : SequenceBaseNode
{
    [SceneComponentRef(typeof(CustomizableItem))]
    public string itemRef;

    public CustomizableItem Item
    {
        get { return UniqueIdManager.Instance[itemRef].GetComponent<CustomizableItem>(); }
    }

    protected override void PlayImp(Action _onComplete)
    {
        var map = SceneSingleton<MapFSM>.Instance;
        Action<FSM, FSM.StateI, FSM.StateI> onStateChanged = null;
        onStateChanged = (_fsm, _prev, _next) =>
        {
            if (_prev == map.stateEdit)
            {
                map.fsm.OnStateChanged -= onStateChanged;
                // The FSM is between two states here; the sequence goes on once the next one has
                // been entered.
                map.DoOnNextFrame(_onComplete);
            }
        };
        map.fsm.OnStateChanged += onStateChanged;
        map.fsm.ChangeState<FSM.State, CustomizableItem>(map.stateEdit, map.stateSequence, Item);
    }
}
