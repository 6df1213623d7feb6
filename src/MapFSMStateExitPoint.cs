/// <summary>
/// Where the map goes when it is left.
/// </summary>
public enum MapFSMStateExitPoint
{
    Game,
    Home,
    Map,
}
