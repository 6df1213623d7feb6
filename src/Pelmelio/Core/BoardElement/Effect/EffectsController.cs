/*
 * Tracks the destroy effects that are currently running and uses that list to hand out destroy
 * colours. GetCurrentUsedColors reads destroyColor from each DestroyByColorElementEffect in the
 * list, subclasses included. GetRandomColorForDestroyByColorEffect picks uniformly among the
 * board's available colours that are not already taken. An effect's colour is excluded only if the
 * effect was registered through AddEffect.
 */
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class EffectsController : AbstractController
    {
        public List<AbstractDestroyElementEffect> CurrentEffects;

        public void AddEffect(AbstractDestroyElementEffect effect)
        {
            if (CurrentEffects == null)
            {
                CurrentEffects = new List<AbstractDestroyElementEffect>();
            }

            CurrentEffects.Add(effect);
        }

        public void RemoveEffect(AbstractDestroyElementEffect effect)
        {
            // Remove drops only the first occurrence, so an effect added twice stays in the list
            // once.
            if (CurrentEffects != null && CurrentEffects.Contains(effect))
            {
                CurrentEffects.Remove(effect);
            }
        }

        public virtual TileColorType GetRandomColorForDestroyByColorEffect()
        {
            var availableColors = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetAvailableColors();

            var currentColors = GetCurrentUsedColors();
            
            // With available colours A, B and C and one active effect on B, the result is A or C
            // with equal chance. For ints, Random.Range excludes its upper bound.
            availableColors.RemoveAll(a => currentColors.Any(b => a == b));
            
            if (availableColors.Count > 0)
            {
                return availableColors[Random.Range(0, availableColors.Count)];
            }

            return TileColorType.None;
        }

        public virtual List<TileColorType> GetCurrentUsedColors()
        {
            var currentColors = new List<TileColorType>();

            if (CurrentEffects != null)
            {
                foreach (var activeEffect in CurrentEffects)
                {
                    DestroyByColorElementEffect color = activeEffect as DestroyByColorElementEffect;

                    if (color != null)
                    {
                        currentColors.Add(color.destroyColor);
                    }
                }
            }

            return currentColors;
        }

        /// <summary>
        /// CurrentEffects is created only by AddEffect, so there is nothing to clear if no effect was ever added.
        /// </summary>
        public override void Clean()
        {
            CurrentEffects?.Clear();
        }
    }
}
