/*
 * Pairs an index with a probability so that sorting a list of these entries puts the highest
 * probability first.
 */
using System;

namespace Pelmelio.Core.Data
{
    public class ColorProbabilityOrder : IComparable<ColorProbabilityOrder>
    {
        public ColorProbabilityOrder()
        {
            
        }
        
        public int index
        {
            get;
            set;
        }
        
        public float probability
        {
            get;
            set;
        }
        
        public int CompareTo(ColorProbabilityOrder other)
        {
            if (other == null) return 1;
            // The operands are reversed to sort in descending order: this at 0.2 against other at
            // 0.5 gives 1, so the 0.5 entry sorts earlier.
            return other.probability.CompareTo(probability);
        }
    }
}
