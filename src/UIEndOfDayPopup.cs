using UnityEngine;

/// <summary>
/// The card shown when a day ends; its button goes on to the next day.
/// </summary>
public class UIEndOfDayPopup : MonoBehaviour
{
}
