using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Types;

/// <summary>
/// The game's final party. When the player skips it, the combos left on the board are not
/// detonated one by one: they are counted by tile type and handed over at once, so that their
/// coins are paid in bulk (Match3CoinsSystem).
/// </summary>
public class TC_FinalPartyController : FinalPartyController
{
    public System.Action<Dictionary<TileType, int>> OnSkipFreeFallCountCoins;

    protected override IEnumerator SkipAction()
    {
        var triggersCounter = new Dictionary<TileType, int>();
        foreach (var combo in GetRemainingCombos())
        {
            triggersCounter.TryGetValue(combo.TileType, out int count);
            triggersCounter[combo.TileType] = count + 1;
        }
        OnSkipFreeFallCountCoins.SafeInvoke(triggersCounter);
        yield return null;
    }
}
