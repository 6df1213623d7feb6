using System;

/// <summary>
/// A row of the cheats popup: its label, the tag the cheat actions know it by, and the kind of
/// value its field takes (typed in, or picked in the node or language selector).
/// </summary>
[Serializable]
public class ActionCheat
{
    public enum CheatType
    {
        Number,
        Text,
        NodeSelector,
        LanguageSelector,
    }

    public string nameAction;
    public string tagAction;
    public CheatType cheatType;
}
