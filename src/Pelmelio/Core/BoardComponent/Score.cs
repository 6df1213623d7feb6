/*
 * Reports a configured score: AddScore raises the static OnScoreAdded event with this component
 * and its score field. Because the event is static, one subscriber hears every Score instance.
 */
using System;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;


namespace Pelmelio.Core.BoardComponent
{
    public class Score : BoardElementComponent
    {
        public static event Action<BoardElementComponent, float> OnScoreAdded;

        public float score;

        protected override void Awake()
        {
            base.Awake();
        }

        public virtual void AddScore()
        {
            if (OnScoreAdded != null) OnScoreAdded(this, score);
        }
    }

}
