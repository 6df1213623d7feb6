/*
 * ScriptableObject that holds tile movement settings: speed values, a fall curve, bounce values
 * and two flags. DataController loads a default instance from Resources.
 */
using UnityEngine;

namespace Pelmelio.Core.Data
{
    public class MoveDefinition : ScriptableObject 
    {
        public float maxVel = 13; 
        public float initialVel = 1;
        public float fallBounceStiffness = 0.2f;
        public float fallBouncePower = 0.075f;

        public AnimationCurve fallCurve;

        public float accelerationFallTime;

        public bool bounce;
        public bool moveSideRequested;
    }
}
