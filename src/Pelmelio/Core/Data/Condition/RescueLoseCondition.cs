/*
 * Lose condition with the same move counting as MoveLoseCondition. MovesLeft starts at MaxMoves in
 * InitComponent, each NewMove spends one, and the lose event fires when Check finds none left
 * while CheckMoves is on. Start and OnDestroy are overridden with empty bodies, so the base
 * versions of both are skipped.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Game;
using Pelmelio.Core.Utils;
using Newtonsoft.Json;
using UnityEngine;
namespace Pelmelio.Core.Data.Condition
{
    public class RescueLoseCondition: AbstractLoseCondition
    {
        public float MaxMoves = 3;
        public bool CheckMoves = true;
        public int MovesLeft { get; set; }

        public override void InitComponent()
        {
            base.InitComponent();
            MovesLeft = (int)MaxMoves;
        }

        protected override void Start()
        {
        }

        protected override void OnDestroy()
        {
        }
        void HandleOnNotMatchesFound()
        {
            // Acts only when not paused and the bottom row has reached the last board row. It
            // unsubscribes itself first so it fires at most once per subscription.
            if (paused == false && Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BottomRow >= Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumRows - 1) {
                
                Match3BoardGameLogic.OnNotMatchesFound -= HandleOnNotMatchesFound;
                RaiseOnLoseChecked();
            }
        }
        public override bool Check()
        {
            bool lose = CheckMoves && MovesLeft <= 0 ? true : false;
            return lose;
        }

        public override void NewMove()
        {
            MovesLeft--;
            // Clamped at 0; once there, every further move raises the lose event again.
            MovesLeft = (MovesLeft <= 0) ? 0 : MovesLeft;
            base.NewMove();
            if (Check())
            {
                RaiseOnLoseChecked();
            }
        }
        public override void DoWin()
        {
            base.DoWin();
            Pause(true);
            Debug.Log("[RescueLoseCondition] Win!!");
        }

        public override void InitWith(AbstractLoseCondition other)
        {
            base.InitWith(other);
            if (other != null && other is RescueLoseCondition)
            {
                RescueLoseCondition otherLoseCondition = (RescueLoseCondition)other;
                // MovesLeft is not copied and must be set by InitComponent or UpdateCondition.
                this.MaxMoves = otherLoseCondition.MaxMoves;
                this.CheckMoves = otherLoseCondition.CheckMoves;
            }
        }

        public override void UpdateCondition(int condition)
        {
            base.UpdateCondition(condition);
            MovesLeft = condition;
            // The new value becomes both the remaining and the maximum move count.
            MaxMoves = MovesLeft;
        }

        public override string GetLoseCondTypeDescription()
        {
            return string.Format("Max Moves {0}", MaxMoves);
        }

        public override int GetLoseCondLeft()
        {
            return MovesLeft;
        }
    }
}
