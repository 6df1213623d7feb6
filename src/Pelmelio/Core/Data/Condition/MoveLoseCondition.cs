/*
 * Ends the level when the player runs out of moves. MovesLeft is seeded from MaxMoves in
 * InitComponent or set directly by UpdateCondition. Each NewMove call spends one move and raises
 * the lose event once Check finds none left while CheckMoves is on.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Game;
using Pelmelio.Core.Utils;
using Newtonsoft.Json;
using UnityEngine;
namespace Pelmelio.Core.Data.Condition
{
    public class MoveLoseCondition: AbstractLoseCondition
    {
        public float MaxMoves = 3;
        public bool CheckMoves = true;

        public override void InitComponent()
        {
            base.InitComponent();
            // The float is truncated, so 3.9 would give 3 moves.
            MovesLeft = (int)MaxMoves;
        }
        public override bool Check()
        {
            bool lose = CheckMoves && MovesLeft <= 0 ? true : false;
            return lose;
        }

        public override void NewMove()
        {
            MovesLeft--;
            // Clamped at 0, so a move made with none left keeps the count at 0 and raises the lose
            // event again.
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
        }
        public int MovesLeft { get; set; }

        public override void InitWith(AbstractLoseCondition other)
        {
            base.InitWith(other);
            if (other != null && other is MoveLoseCondition)
            {
                MoveLoseCondition otherLoseCondition = (MoveLoseCondition)other;
                // MovesLeft is not copied; it is set later by InitComponent or UpdateCondition.
                this.MaxMoves = otherLoseCondition.MaxMoves;
                this.CheckMoves = otherLoseCondition.CheckMoves;
            }
        }

        public override void UpdateCondition(int condition)
        {
            base.UpdateCondition(condition);
            MovesLeft = condition;
            // Both the remaining and the maximum move counts take the new value.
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

        void HandleOnNotMatchesFound()
        {
            // Acts only when not paused and the board's bottom row has reached the last row. It
            // unhooks itself before raising the event, so it fires at most once per subscription.
            if (paused == false && Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BottomRow >= Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumRows - 1) {
                
                Match3BoardGameLogic.OnNotMatchesFound -= HandleOnNotMatchesFound;
                RaiseOnLoseChecked();
            }
        }
    }
}
