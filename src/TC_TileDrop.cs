using Pelmelio.Core.BoardElement;

/// <summary>
/// The game's tile to bring down (the drop goal's tile); like the plain tiles it may be kept from
/// flying to the goal's counter when destroyed.
/// </summary>
public class TC_TileDrop : RescueTile
{
    public bool flyToObjective = true;
}
