/*
 * Color bomb effect that clears every destructible, non-moving tile of one color. Execute starts
 * the DoEffect coroutine, which locks the targets, waits out any board reshuffle, and plays
 * combine and trail visuals. It then lets subclasses spawn a tile on each target, destroys the
 * targets one per frame, unlocks them, and raises effect end. SetDestroyColor chooses the target
 * color, either fixed or random from the board's available colors.
 */
using System.Collections;
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using UnityEngine;

public class TC_DestroyByColorElementEffect : AbstractDestroyElementEffect
{
    [Header("Effects")]
    public GameObject combineEffect;
    public GameObject trailEffect;
    public GameObject tileHit;
    public TileColorType destroyColor;
	public float delayTimeForTrail = 0.7f;
	public float combineEffectDestroyTime = 2f;
    public bool randomColor = true;

    public Vector3 colorBombPosition { get; set; }

    public override void GetAffectedElements()
    {
        // A missing color falls back to a random available color, so the scan always has a color
        // to match.
        if (destroyColor == TileColorType.None)
        {
            Debug.LogError("cuidao, no color selected");
            SetDestroyColor(TileColorType.None, true);
        }

        Match3BoardGameLogic.Instance.CurrentBoardData.ApplyCancellableActionToAll(boardPiece =>
		{
            var neigboutTiles = boardPiece.Tile;
            // Skips empty pieces, the effect itself, other colors, indestructible tiles, and tiles
            // still moving. The callback returns true for every piece.
            if (neigboutTiles != null &&
                neigboutTiles != this &&
                neigboutTiles.TileColor == destroyColor &&
                neigboutTiles.IsDestructible)
            {
                if (neigboutTiles.movement == null || !neigboutTiles.movement.IsMoving)
                {
                    AffectedElements.Add(boardPiece);
                }
            }
	        return true;
        }, true);
    }

    public override void Execute(Match3BoardElement elementPosition, System.Action<AbstractDestroyElementEffect> onFinish)
    {
        SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_COLOR_BOMB);

        base.Execute(elementPosition, onFinish);

        // The bomb's world position is stored for the combine and trail visuals that start later
        // in DoEffect.
        colorBombPosition = elementPosition.transform.position;

        StartCoroutine(DoEffect(effect => { RaiseOnEffectEnd(); }));
    }

    protected virtual IEnumerator DoEffect(System.Action<AbstractDestroyElementEffect> OnFinished = null)
    {
        // Pieces are locked for the whole sequence and unlocked at its end.
        foreach (Match3BoardElement m3BoardElement in AffectedElements)
        {
            if (m3BoardElement as Match3BoardPiece != null)
            {
                (m3BoardElement as Match3BoardPiece).Lock();
            }
        }

        // Visuals wait until any board reshuffle has finished.
        while (ControllerManager.Instance.GetController<BoardShuffleController>().IsBoardReshuffling)
        {
            yield return null;
        }
		
        if (combineEffect != null)
        {
            var gObj = Instantiate(combineEffect);
            gObj.transform.position = colorBombPosition;
            Destroy(gObj, combineEffectDestroyTime);
        }
        // Timeline after the reshuffle wait: combine effect at 0 s, objectives on at 0.5 s, trails
        // at 1.2 s, spawning from 1.6 s.
        yield return new WaitForSeconds(0.5f);

        foreach (Match3BoardElement m3BoardElement in AffectedElements)
        {
            if (m3BoardElement as Match3BoardPiece != null)
            {
                (m3BoardElement as TC_DefaultBoardPiece).TurnOnObjective();
            }
        }

        yield return new WaitForSeconds(delayTimeForTrail);

        foreach (Match3BoardElement element in AffectedElements)
        {
            var gObj = Instantiate(trailEffect);
            gObj.transform.position = colorBombPosition;
            gObj.GetComponentInChildren<TrailRenderer>().Clear();
            var duration = 0.6F;
            var curveOffset = 0.5F;
            // Each trail flies from the bomb to its target along a curved path over 0.6 s and is
            // removed 0.6 s after arriving.
            var anim = gObj.transform.MoveTweenActionWithPath(element.transform.position, duration, curveOffset, 0.5F,
				                                                 () => { Destroy(gObj, 0.6F); });
            anim.SetEase(DG.Tweening.Ease.InOutQuad);
        }
		
        yield return new WaitForSeconds(0.4f);
		
        foreach (Match3BoardElement m3BoardElement in AffectedElements)
        {
            // Each tile a subclass spawns is retained by this effect; one element is handled per
            // frame.
            var spawned = SpawnComboInPosition(m3BoardElement);
            if (spawned != null){
                spawned.Retain(this, false);
            }
            
            yield return null;
        }

        foreach (Match3BoardElement m3BoardElement in AffectedElements)
        {
            var gObj = Instantiate(tileHit);
            // The hit effect is placed 2.5 units along negative z from the piece.
            gObj.transform.position = m3BoardElement.transform.position + Vector3.forward * (-2.5f);
            SoundManager.Instance.PlaySound(SoundEvents.TILE_DESTROY_EXPLOSION);

            if (m3BoardElement is Match3BoardPiece && (m3BoardElement as Match3BoardPiece).Tile != null)
            {
                (m3BoardElement as Match3BoardPiece).Tile.Destroy(this, false, true, null);
            }

            m3BoardElement.ElementAffectedBy(this);

            yield return null;
        }

        foreach (Match3BoardElement m3BoardElement in AffectedElements)
        {
            if (m3BoardElement as Match3BoardPiece != null)
            {
                (m3BoardElement as Match3BoardPiece).Unlock();
                (m3BoardElement as TC_DefaultBoardPiece).TurnOffObjective();
            }
        }

        yield return null;

        OnFinished.SafeInvoke(this);
    }

    protected virtual DefaultTile SpawnComboInPosition(Match3BoardElement element)
    {
        // Spawns nothing here; subclasses override this to place a tile on each cleared piece.
        return null;
    }

    public void SetDestroyColor(TileColorType color, bool random = false)
    {
        randomColor = random;
        if (randomColor)
        {
            var availableColors = Match3BoardGameLogic.Instance.CurrentBoardData.Provider.GetAvailableColors(true);
            // Random.Range with int bounds excludes the maximum, so every available color can be
            // picked.
            destroyColor = availableColors[UnityEngine.Random.Range(0, availableColors.Count)];
        }
        else
        {
            destroyColor = color;
        }
    }
}
