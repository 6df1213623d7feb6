/*
 * Marks for destruction every board piece whose tile has destroyColor, has no owner and has
 * TileType None. SetDestroyColor chooses the colour first; GetAffectedElements then runs
 * OnIterateNode over the whole board to fill AffectedElements.
 */
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class DestroyByColorElementEffect : BaseDestroyElementEffect
    {
        public TileColorType destroyColor;

        public bool randomColor = true;

        public override void Init(System.Collections.Generic.List<DefaultTile> tilesList = null)
        {
            base.Init(tilesList);
        }

        public virtual void SetDestroyColor(TileColorType color, bool random = false)
        {
            randomColor = random;
            if (randomColor)
            {
                // The random colour comes from EffectsController, which avoids colours held by
                // active colour effects and returns TileColorType.None when no colour is free.
                destroyColor = Singleton<ControllerManager>.Instance.GetController<EffectsController>()
                    .GetRandomColorForDestroyByColorEffect();
            }
            else
            {
                destroyColor = color;
            }
        }

        public override void GetAffectedElements()
        {
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyCancellableActionToAll(OnIterateNode, true);
        }

        private bool OnIterateNode(Match3BoardPiece boardPiece)
        {
            DefaultTile tile = boardPiece.Tile;

            if (tile != null && tile != this && tile.TileColor == destroyColor &&
                tile.owner == null && tile.TileType == TileType.None)
            {
                AffectedElements.Add(boardPiece);
            }

            // Returns true for every piece, whether or not the piece was added.
            return true;
        }
    }
}
