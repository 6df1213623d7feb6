/*
 * Shows a hint by spawning an effect object under each board piece of the hinted match, and
 * removes all of them when the hint stops.
 */
using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using System.Collections.Generic;
using UnityEngine;

public class TC_HintsController : HintsController
{

    public GameObject hintEffectPrefab;

    protected List<GameObject> hintEffects = new List<GameObject>(4);

    public TC_HintsController()
    {
    }

    protected override void PlayVisualHint(MatchData match)
    {
        foreach (var tile in match.tiles)
        {
            // The hint sound plays here and again inside InstanceHintEffect, so it plays twice per
            // tile.
            SoundManager.Instance.PlaySound(SoundEvents.TILE_HINT);
            InstanceHintEffect(tile.BoardPiece);
        }



    }

    protected override void StopVisualHint(MatchData match)
    {
        HideLastFoundHint();
    }

    public void InstanceHintEffect(Pelmelio.Core.BoardElement.Match3BoardPiece piece)
    {
        SoundManager.Instance.PlaySound(SoundEvents.TILE_HINT);
        GameObject hintEffect = GameObject.Instantiate(hintEffectPrefab);
        Transform effectTransform = hintEffect.transform;
        effectTransform.parent = piece.transform;
        // Each effect is parented to its piece and placed one unit toward negative z in local
        // space, so it follows the piece.
        effectTransform.localPosition = new Vector3(0, 0, -1);
        effectTransform.localScale = Vector3.one;
        hintEffects.Add(hintEffect);
    }


    public void HideLastFoundHint()
    {
        for (int i = 0; i < hintEffects.Count; i++)
        {
            // The Unity null check skips effects that were already destroyed along with their
            // parent piece.
            if (hintEffects[i] != null)
            {
                Destroy(hintEffects[i]);
            }
        }
        // Clearing the list ensures that the next hint starts with no leftover references.
        hintEffects.Clear();
    }

}
