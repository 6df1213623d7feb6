/*
 * Animates a board reshuffle in two phases that each build one DOTween sequence and yield until it
 * completes. InCoroutine shrinks every movable tile to zero scale and fires a particle burst at
 * each tile as its tween starts. OutCoroutine moves each tile to its destination piece and grows
 * it back to full scale. The effect instance is created for each reshuffle and is destroyed when
 * the shrink sequence completes.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Finder;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TC_BoardShuffleController : BoardShuffleController
{

    public GameObject prefabEffectReshuffle;
    protected Transform effectReshuffle;
    protected ParticleSystem cachedParticleSystem;
    /// <summary>
    /// The emit count uses Random.Range(int, int), whose upper bound is exclusive, so the defaults
    /// give 5 to 9 particles.
    /// </summary>
    public int minNumParticles = 5;
    public int maxNumParticles = 10;

    protected override IEnumerator InCoroutine(List<ShuffleInfo> shuffles)
    {

        SoundManager.Instance.PlaySound(SoundEvents.BOARD_RESHUFFLE);

        effectReshuffle = Instantiate(prefabEffectReshuffle).transform;
        effectReshuffle.parent = transform;

        effectReshuffle.gameObject.layer = LayerMask.NameToLayer("TransparentFX");

        cachedParticleSystem = effectReshuffle.GetComponent<ParticleSystem>();

        Sequence seq = null;

        for (int i = 0; i < shuffles.Count; i++)
        {
            var shuffleInfo = shuffles[i];
            var tile = shuffleInfo.tile;
            if (tile != null && tile.CanBeMovedOnReshuffle)
            {

                Vector3 tilePos = tile.WorldPosition;

                // OnStart moves the one shared effect to this tile's position, captured per
                // iteration, before emitting, so each burst appears on its own tile.
                var scaleTween = tile.view.transform.DOScale(Vector3.zero, 0.5f).SetAs<Tweener>(
                    new TweenParams().SetEase(Ease.OutQuad).OnStart(() =>
                    {
                        effectReshuffle.position = tilePos;
                        cachedParticleSystem.Emit(Random.Range(minNumParticles, maxNumParticles));
                    })
                );

                if (seq == null)
                {
                    // The delay is set only when the sequence is created, and joined tweens start
                    // together, so every tile shrinks after the same 0.9 s wait.
                    seq = DOTween.Sequence().SetDelay(0.9f);
                }

                // Join rather than Append makes all tiles animate at once instead of one after
                // another.
                seq.Join(scaleTween);


            }
        }

        if (seq != null)
        {
            seq.Play();
            yield return seq.WaitForCompletion();
            Destroy(effectReshuffle.gameObject);
        }

    }

    protected override IEnumerator OutCoroutine(List<ShuffleInfo> shuffles)
    {

        Sequence seq = null;

        for (int i = 0; i < shuffles.Count; i++)
        {
            var shuffleInfo = shuffles[i];
            var tile = shuffleInfo.tile;
            if (tile != null)
            {
                // With no destination given, the tile falls back to its current piece and
                // reappears where it was.
                var finalBoardPiece = shuffleInfo.finalBoardPiece == null ? tile.BoardPiece : shuffleInfo.finalBoardPiece;
                // The tile is repositioned while still at zero scale, so it is never seen moving
                // and simply grows in at its new place.
                tile.transform.localPosition = finalBoardPiece.transform.localPosition;

                var scaleTween = tile.view.transform.DOScale(Vector3.one, 0.5f).SetAs<Tweener>(
                    new TweenParams().SetEase(Ease.OutQuad)
                );

                if (seq == null)
                {
                    seq = DOTween.Sequence();
                }

                seq.Join(scaleTween);

            }
        }

        if (seq != null)
        {
            seq.Play();
            yield return seq.WaitForCompletion();
        }

    }

}
