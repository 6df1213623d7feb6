/*
 * Triggers a chain of other effects rather than destroying cells itself. Execute runs the base
 * logic and then, if effectsToDestroy holds prefabs, starts a coroutine. The coroutine
 * instantiates each prefab at the element's position, gives it this effect's affectedRatio,
 * executes it, and waits delayBetweenEffects before the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.BoardElement.Effect
{
    public class InstanceEffectsElementEffect : BaseDestroyElementEffect
    {
        public List<GameObject> effectsToDestroy;
        public float delayBetweenEffects;
        public override void GetAffectedElements()
        {
            // No affected elements for this effects
        }
        
        public override void Execute(Match3BoardElement elementPosition, Action<AbstractDestroyElementEffect> onFinish)
        {
            base.Execute(elementPosition, onFinish);
            
            if (effectsToDestroy != null && effectsToDestroy.Count > 0)
            {
                // When the list is null or empty no coroutine starts, so this class never sets
                // allElementsDestroyed.
                StartCoroutine(PlayEffects(elementPosition));
            }
        }

        protected virtual IEnumerator PlayEffects(Match3BoardElement elementPosition)
        {
            foreach (var effect in effectsToDestroy)
            {
                var effectInstance = InstanceDestructionEffect(effect, elementPosition);
                // Each spawned effect is initialised with no tile list before it takes this
                // effect's ratio and runs at the same element.
                effectInstance.Init(null);

                effectInstance.affectedRatio = affectedRatio;
                effectInstance.Execute(elementPosition);
                
                yield return new WaitForSeconds(delayBetweenEffects);
            }

            allElementsDestroyed = true;
            yield return null;
        }
        
        protected virtual AbstractDestroyElementEffect InstanceDestructionEffect(GameObject effectPrefab, Match3BoardElement elementPosition)
        {
            var instance = Instantiate(effectPrefab).transform;
            instance.position = elementPosition.transform.position + new Vector3(0,0,-5);
            return instance.GetComponent<AbstractDestroyElementEffect>();
        }
    }
}
