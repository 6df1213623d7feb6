using System;
using UnityEngine;

namespace Pelmelio.Core.Data

{
    /// <summary>
    /// Class that specifies the configurations to interpolate the Severity based on any parameter desired.
    /// </summary>
    [System.Serializable]
    public abstract class DynamicDifficultyConfigurationAbstract

    {

        /// <summary>
        /// If two configs are in the same range, the one with higher priority will be used.
        /// </summary>
        public int priority;
        /// <summary>
        /// The min Severity that this curve can generate,
        /// </summary>
        public float minSeverity;
        /// <summary>
        /// The max severity that this curve can generate.
        /// </summary>
        public float maxSeverity;
        /// <summary>
        /// How much the severity will swing when it reaches either 0 or 1
        /// </summary>
        public float swingSeverity;

        /// <summary>
        /// Invoked before the severity is computed, so listeners still read the previous
        /// CalculatedSeverity.
        /// </summary>
        public Action OnIsInRange;
        /// <summary>
        /// Returns if the parameter is in range of this config and if it's possible to use this config for Severity.
        /// </summary>
        /// <typeparam name="T">The parameter type</typeparam>
        /// <param name="parameter">The parameter you want to check  if it's in range</param>
        /// <returns>True if the parameter is in range of this config.</returns>
        public abstract bool IsInRange<T>(T parameter);
        /// <summary>
        /// Gets the a value from 0 to 1 representation of the intersection between the parameter and the curve.
        /// </summary>
        /// <typeparam name="T">The kind of parameter this curve uses (if it's based on transactions the T will be int, if it's based on time the T will be float.)</typeparam>
        /// <param name="parameter">The parameter value you want to get the difficulty factor.</param>
        /// <returns>The normalized value from 0 to 1: 0 = easiest level, 1 = hardest level.</returns>
        protected abstract float GetInterpolatedSeverity<T>(T parameter);
        /// <summary>
        /// Log text hooks that subclasses implement; they are not called in this class.
        /// </summary>
        protected abstract string InRangeLog<T>(T parameter);
        protected abstract string NotInRangeLog<T>(T parameter);
        protected abstract string CalculatedSeverityLog();
        /// <summary>
        /// Returns the calculated severity between this config and the parameter.
        /// </summary>
        public float CalculatedSeverity
        {
            // Set only by CalculateSeverity or subclasses; it stays 0 until the first calculation.
            get;
            protected set;
        }
        /// <summary>
        /// Calculates and sets the severity value based on the parameter you've sent.
        /// </summary>
        /// <typeparam name="T">The parameter type.</typeparam>
        /// <param name="parameter">The parameter you want to get the difficulty factor.</param>
        public void CalculateSeverity<T>(T parameter)
        {

            if (IsInRange(parameter))
            {
                if (OnIsInRange != null)
                    OnIsInRange();
                CalculatedSeverity = GetInterpolatedSeverity(parameter);
            }
            else
            {
                // -1 means out of range. Callers should treat a negative value as "no severity"
                // and not as an easy level.
                CalculatedSeverity = -1;
            }
        }

    }
}
