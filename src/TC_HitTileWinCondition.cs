/*
 * Subclass with no members of its own; it behaves exactly as HitWinCondition.
 */
using Pelmelio.Core.Data.Condition;

public class TC_HitTileWinCondition : HitWinCondition
{
}
