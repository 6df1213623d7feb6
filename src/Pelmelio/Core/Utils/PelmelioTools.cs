/*
 * Tween helper that moves a transform along a three-point Catmull-Rom path to a target and calls
 * an optional callback when the path ends.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using UnityEngine;

namespace Pelmelio.Core.Utils
{
    public class PelmelioTools : MonoBehaviour
    {
        /// <summary>
        /// Anima un movimiento entre posiciones
        /// </summary>
        public static Tweener MoveTweenActionWithPath(Transform objectToMove, Vector3 finalPosition, float animDuration, float curveOffset = 1.5f, float middlePointPos = 0.5f, System.Action _onDone = null)
        {
            // Points to lerp
            Vector3 startPos = objectToMove.position;
            Vector3 endPos = finalPosition;

            // middle point
            Vector3 middlePos = Vector3.Lerp(startPos, endPos, middlePointPos);
            Vector3 moveDir = endPos - startPos;
            // The vector (y, -x, 0) is perpendicular to the travel direction in the XY plane. For
            // a move from (0,0,0) to (2,0,0) with offset 0.5 and midpoint 0.5, the midpoint
            // becomes (1, 0.5, 0), and then (1, 0.5, -1) after the next step. Equal start and end
            // points give no sideways shift.
            middlePos -= new Vector3(moveDir.y, -moveDir.x, 0f).normalized * curveOffset;
            middlePos -= Vector3.forward * 1.0f;

            Vector3[] pathArray = new Vector3[] { startPos, middlePos, endPos };
            TweenParams tp = new TweenParams();
            tp.OnComplete(() => { if (_onDone != null) { _onDone(); } });
            // SetAs applies the completion callback from tp. The final 10 sets how finely the path
            // is sampled.
            return objectToMove.DOPath(pathArray, animDuration, PathType.CatmullRom, PathMode.Full3D, 10).SetAs(tp);
        }
    }
}
