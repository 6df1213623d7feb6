using DG.Tweening;
using UnityEngine;

/// <summary>
/// A board cell's view: its background, the highlight shown while the cell's tile is a goal
/// being collected, and a flash when the cell's tile is destroyed.
/// </summary>
public class TC_DefaultBoardPieceView : Pelmelio.Core.BoardComponent.View
{
    public SpriteRenderer background;
    public GameObject objectiveHighlight;
    public GameObject tileDestroyedEffect;
    public float tileDestroyedEffectTime = 1f;

    public override void Init(object element = null, bool forceInit = false)
    {
        base.Init(element, forceInit);
        if (objectiveHighlight != null)
        {
            objectiveHighlight.SetActive(false);
        }
    }

    public void EnableBackground(bool enable, float time)
    {
        if (background != null)
        {
            background.DOFade(enable ? 1f : 0f, time);
        }
    }

    public void TurnOnObjective()
    {
        if (objectiveHighlight != null)
        {
            objectiveHighlight.SetActive(true);
        }
    }

    public void TurnOffObjective()
    {
        if (objectiveHighlight != null)
        {
            objectiveHighlight.SetActive(false);
        }
    }

    public void TurnTileDestroyed()
    {
        if (tileDestroyedEffect != null)
        {
            GameObject effect = tileDestroyedEffect.InstantiateOnParent(transform);
            Destroy(effect, tileDestroyedEffectTime);
        }
    }
}
