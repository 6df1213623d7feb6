/*
 * Behaves like DestroyTileWinCondition; its InitWith only forwards to the parent's copy logic.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Game;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
    public class RemoveTileWinCondition : DestroyTileWinCondition
    {
        public override void InitWith(AbstractWinCondition other)
        {
            base.InitWith(other);
        }
    }
}
