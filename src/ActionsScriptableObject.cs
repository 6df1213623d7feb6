using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rows the cheats popup shows, in order.
/// </summary>
public class ActionsScriptableObject : ScriptableObject
{
    public List<ActionCheat> actionCheat = new List<ActionCheat>();
}
