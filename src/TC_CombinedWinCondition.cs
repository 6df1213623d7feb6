/*
 * Acts as one win condition built from the inherited conditions list, answering each query by
 * asking its sub-conditions in turn. Their level types are joined into one string, a random
 * element target comes from the first sub-condition, in shuffled order, that yields one, and a
 * tile qualifies for an objective destroyer effect when any unfinished sub-condition accepts it.
 */
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using UnityEngine;

public class TC_CombinedWinCondition : CombinedWinCondition
{
    public override string GetLevelType(AbstractLoseCondition _loseConditions)
    {
        var conditionsList = new List<string>(conditions.Count);
        foreach (var condition in conditions)
        {
            if (condition != null)
            {
                conditionsList.Add(condition.GetLevelType(_loseConditions));
            }
        }
        
        // Null entries are skipped, so two sub-conditions giving A and B yield A;B.
        return string.Join(";", conditionsList.ToArray());
    }

    public override Match3BoardElement GetRandomElementTarget()
    {
        Match3BoardElement _candidate = null;
        if (conditions != null)
        {
            // Sorting the indices by a fresh random key each gives a random visiting order; a
            // sub-condition returning null just moves the search on to the next index.
            var _random = Enumerable.Range(0, conditions.Count).OrderBy(x => UnityEngine.Random.Range(0, conditions.Count)).ToArray();
            foreach (var _select in _random)
            {
                var _objective = conditions[_select];
                if (_objective != null)
                {
                    _candidate = _objective.GetRandomElementTarget();
                }

                if (_candidate != null)
                {
                    break;
                }
            }
        }

        return _candidate;
    }
    
    public override bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile _inBoardTile)
    {
        bool isCandidate = false;
        foreach (var condition in conditions)
        {
            if(condition == null || condition.isCompleted)
                continue;
            
            if (condition.IsCandidateToSpawnObjectiveDestroyerEffect(_inBoardTile))
            {
                isCandidate = true;
                break;
            }
        }

        return isCandidate;
    }
}
