using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rows the cheats popup shows, in order, and the languages its language selector offers.
/// </summary>
public class ActionsScriptableObject : ScriptableObject
{
    public List<ActionCheat> actionCheat = new List<ActionCheat>();
    public List<Languages> languages = new List<Languages>();
}

/// <summary>A language the selector offers, with its flag.</summary>
[Serializable]
public class Languages
{
    public Sprite flag;
    public SystemLanguage language;
}
