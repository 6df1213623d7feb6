using UnityEngine;

/// <summary>
/// What the cheats popup's rows do: fill a row with the game's current value, and apply the value
/// typed into it.
/// </summary>
public abstract class AbstractCheatActions
{
    public abstract void ExecuteAction(ActionCheat _actionCheat, string _value);

    public abstract void UpdateValue(ActionCheat _actionCheat, GameObject[] _component);
}
