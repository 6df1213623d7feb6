/*
 * Marker attribute with no members, placed on string fields such as UIButtonClick.soundEventClick.
 */
using UnityEngine;

public class ListSoundEventsAttribute : PropertyAttribute
{
}
