/*
 * Pressing N moves moveTile's transform toward the parent's position through
 * MoveTweenActionWithPath over timeTravel seconds, sets an InOutQuad ease on the returned tween,
 * and logs "moved" as an error when it finishes.
 */
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Utils;
using Pelmelio.MAgent;
using UnityEngine;

public class testanim : MonoBehaviour
{
    public Transform pivot;
    public DefaultTile moveTile;
    public float timeTravel;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            Travel(moveTile.transform, pivot.position,() => Debug.LogError("moved"));
        }
    }

    private static System.Action ts;

    private void Start()
    {
        // Replaces any inspector-assigned pivot, so Update targets the parent held at startup.
        pivot = this.transform.parent;
    }

    void Travel(Transform element, Vector3 dstPosition, System.Action onFinished = null)
    {
        float curveOffset = 0.5f;
        var move = element.MoveTweenActionWithPath(dstPosition, timeTravel, curveOffset, 0.5f, () => onFinished?.Invoke());
        move.SetEase(Ease.InOutQuad);
    }
}
