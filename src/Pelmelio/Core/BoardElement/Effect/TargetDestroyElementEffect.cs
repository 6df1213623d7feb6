using System.Collections.Generic;

namespace Pelmelio.Core.BoardElement.Effect
{
    /// <summary>
    /// A destroy effect aimed at chosen target elements instead of the cells around it: the
    /// targets are what it affects.
    /// </summary>
    public abstract class TargetDestroyElementEffect : AbstractDestroyElementEffect
    {
        public List<Match3BoardElement> targets = new List<Match3BoardElement>();

        public override void GetAffectedElements()
        {
            AffectedElements.Clear();
            AffectedElements.AddRange(targets);
        }
    }
}
