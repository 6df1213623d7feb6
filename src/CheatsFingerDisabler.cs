using System;

/// <summary>
/// Switches the cheats buttons on or off for every listener.
/// </summary>
public static class CheatsFingerDisabler
{
    public static event Action<bool> OnEnableCheats;

    public static void EnableCheats(bool _enable)
    {
        OnEnableCheats.SafeInvoke(_enable);
    }
}
