using System;

/// <summary>
/// A row of the cheats popup: its label, the tag the cheat actions know it by, and the kind of
/// value its field takes.
/// </summary>
[Serializable]
public class ActionCheat
{
    public enum CheatType
    {
        Number,
        Text,
    }

    public string nameAction;
    public string tagAction;
    public CheatType cheatType;
}
