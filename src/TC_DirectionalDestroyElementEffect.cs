/*
 * Destroys whole lines in waves that spread outward from this effect's own piece, after an
 * optional start delay. Each entry of elements is one line, indexed by board coordinate, and the
 * effect's own row or column is the wave origin. Wave i hits the two cells at distance i on every
 * line at once, then waits delayBetweenDestroyAffectedElements. The destroy pass sets
 * allElementsDestroyed and may raise the effect end; the shockwave pass runs the same waves over
 * each hit cell and its neighbour candidates.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Utils;
using UnityEngine;
using Pelmelio.Core.Input;


public class TC_DirectionalDestroyElementEffect : LineDestroyElementEffect
{
    [Header("- TC_DirectionalDestroyElementEffect -")]
    public float executeDelay = 0.0f;

    /// <summary>
    /// Left empty so each line keeps its gathered order; both wave loops look up cells using the
    /// board coordinate as the list index.
    /// </summary>
    protected override void SortAffectedElements()
    {
    }

    public override void Execute(Match3BoardElement elementPosition, System.Action<AbstractDestroyElementEffect> onFinish = null)
    {
        // The base execute and the activation sound are both deferred through DoAfterSeconds by
        // executeDelay, and onFinish is passed through unchanged.
        this.DoAfterSeconds(executeDelay, () => {
            base.Execute(elementPosition, onFinish);
            SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_DIRECTIONAL);
        });
    }

    // Matrix destroy
    protected override IEnumerator DestroyAffectedElementsDelayed()
    {
        // The longest line sets the wave count, so a shorter first line cuts no other line short.
        int levels = elements.Count;
        int elementsCount = 0;
        foreach (var level in elements)
        {
            elementsCount = Mathf.Max(elementsCount, level.Count);
        }
        // For a row clear the origin is this piece's column; for a column clear it is this piece's
        // row.
        int currentPos = destroyRow ? BoardElement.BoardPosition.col : BoardElement.BoardPosition.row;

        // Example: origin 3 on lines of 8 cells gives 8 waves; wave 3 hits indices 0 and 6, wave 4
        // hits only 7 because -1 is out of range, and waves 5 to 7 hit nothing but still wait.
        for (int i = 0; i < elementsCount; i++)
        {
            for (int c = 0; c < levels; c++)
            {
                List<Match3BoardElement> elementList = elements[c];
                if (elementList != null)
                {
                    Match3BoardPiece left = null;
                    Match3BoardPiece right = null;

                    int posLeft = currentPos + (i * -1);
                    int posRight = currentPos + (i);

                    // An out-of-range offset leaves that side null, so in later waves a line
                    // shorter than the longest simply gets no hits.
                    if (posLeft >= 0 && posLeft < elementList.Count)
                    {
                        left = elementList[posLeft] as Match3BoardPiece;
                    }
                    if (posRight < elementList.Count && posRight >= 0)
                    { 
                        right = elementList[posRight] as Match3BoardPiece;
                    }

                if (left != null)
                    {
                        DestroyAffectedElement(left);
                    }
                    if (right != null)
                    {
                        DestroyAffectedElement(right);
                    }
                }


            }

            // The wait also follows the last wave, so the end comes one delay after the final
            // hits.
            yield return new WaitForSeconds(delayBetweenDestroyAffectedElements);
        }
        
        allElementsDestroyed = true;
        // allElementsDestroyed is set either way; the end event is raised here only when the
        // effect is set to finish with its destruction.
        if (destroyEffectAfterAffectedElementsFinished)
        {
            RaiseOnEffectEnd();
        }
    }

    protected override IEnumerator ShockwaveAffectedElementsDelayed()
    {
        int levels = elements.Count;
        // The shockwave pass takes its wave count from the first line only, not from the longest
        // line.
        int elementsCount = elements[0].Count;
        int currentPos = destroyRow ? BoardElement.BoardPosition.col : BoardElement.BoardPosition.row;

        for (int i = 0; i < elementsCount; i++)
        {
            for (int c = 0; c < levels; c++)
            {
                List<Match3BoardElement> elementList = elements[c];
                if (elementList != null)
                {
                    Match3BoardPiece left = null;
                    Match3BoardPiece right = null;

                    int posLeft = currentPos + (i * -1);
                    int posRight = currentPos + (i);

                    if (posLeft >= 0 && posLeft < elementList.Count)
                    {
                        left = elementList[posLeft] as Match3BoardPiece;
                    }
                    if (posRight < elementList.Count && posRight >= 0)
                    {
                        right = elementList[posRight] as Match3BoardPiece;
                    }

                    List<Match3BoardElement> neighbourCandidates = new List<Match3BoardElement>();

                    if (left != null)
                    {
                        GetNeighbourCandidates(left, ref neighbourCandidates);
                        // The Contains checks keep a cell from being shocked twice, which matters
                        // at i = 0, where left and right are the same piece.
                        if (!neighbourCandidates.Contains(left)) neighbourCandidates.Add(left);
                    }

                    if (right != null)
                    {
                        GetNeighbourCandidates(right, ref neighbourCandidates);
                        if (!neighbourCandidates.Contains(right)) neighbourCandidates.Add(right);
                    }
                    
                    if (neighbourCandidates != null)
                    {
                        foreach (Match3BoardElement element in neighbourCandidates)
                        {
                            ShockwaveAffectedElement(element);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(delayBetweenDestroyAffectedElements);
        }
    }
}
