/*
 * Variant of Move whose per-frame step does not run from Update, which is emptied, and runs only
 * when ExecuteMove is called. ExecuteMove follows the same check, move and stop sequence as
 * Move.Update but advances with MoveToDestination2, which always targets the tile's current board
 * piece. On removal it also takes itself out of the MoveController found through ControllerManager
 * before releasing any stability lock it holds.
 */
using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardComponent
{
    public class MoveByController : Move
    {
        protected override void Update()
        {

        }

        public virtual void ExecuteMove()
        {
            if (Singleton<Match3BoardGameLogic>.Instance.isPaused || !Actived)
                return;

            if (tile != null
                && tile.BoardPiece != null
                && Actived)
            {
                // Re-aims at the current board piece each call before checking, so the arrival
                // test below uses a fresh direction.
                MoveDir = CalculateMoveDir(tile.BoardPiece.LocalPosition);
                if (!IsMoving)
                {
                    CheckMovement();
                }

                // Unlike Move.Update, this does not also require IsMoving, so an idle tile away
                // from its piece is still stepped toward it.
                if (!HasArriveDestination())
                {
                    MoveToDestination2();
                }
                else
                {
                    if (IsFalling || IsDiagonalFalling)
                    {
                        TileStoppedMoving();
                    }

                    IsMoving = false;
                    IsFalling = false;
                    IsDiagonalFalling = false;
                    IsSideMoving = false;
                }
            }
        }

        /// <summary>
        /// The base CalculateMoveDir is private and not reachable here, so the same flattening to
        /// the tile's own z is repeated.
        /// </summary>
        private Vector3 CalculateMoveDir(Vector3 destination)
        {
            Vector3 destino = destination;
            destino.z = tile.LocalPosition.z;
            return (destino - tile.LocalPosition).normalized;
        }

        public override void RemoveComponent()
        {
            if (Singleton<ControllerManager>.IsInstanceValid)
            {
                var control = Singleton<ControllerManager>.Instance.GetController<MoveController>();
                if (control != null)
                {
                    control.RemoveMove(this);
                }
            }
            if (unstableEnabled && Singleton<StabilityChecker>.IsInstanceValid)
            {
                Singleton<StabilityChecker>.Instance.DecreaseLock(tile);
            }
            Destroy(this);
        }
    }
}
