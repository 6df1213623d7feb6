/*
 * Shows a win or lose label on screen and logs the moves left by attaching to the lose and win
 * condition objects of the current board. Start attaches at once if the game logic is ready;
 * otherwise it waits for the logic's initialized event. Every board change moves the handlers from
 * the old board's conditions to the new board's. The condition handlers only set flags or log, and
 * OnGUI reads those flags on each GUI pass to draw the label.
 */
using UnityEngine;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;

namespace Pelmelio.Core.Utils
{
    public class HUD : MonoBehaviour
    {
        /// <summary>
        /// Conditions currently attached to; overwritten on each subscribe and read by OnDestroy
        /// and DesubscribeEvents to detach.
        /// </summary>
        AbstractLoseCondition loseConditions;
        AbstractWinCondition winConditions;
        GUIText text;
        /// <summary>
        /// Set once by the condition events and never cleared here, so the label stays for the life
        /// of the component.
        /// </summary>
        bool loseChecked = false;
        bool winChecked = false;

        private void Start()
        {
            // The no-argument SubscribeEvents reads the current board data, so it must wait until
            // the game logic reports ready.
            if (Singleton<Match3BoardGameLogic>.Instance.IsReady)
            {
                SubscribeEvents();
            }
            else
            {
                Match3BoardGameLogic.OnInitialized += HandleOnInitialized;

            }
            Match3BoardGameLogic.OnChangeBoard += HandleChangeBoard;
        }


        private void HandleOnWinChecked()
        {
            Debug.Log(" HUD: OnWinChecked");
            winChecked = true;
        }

        private void OnDestroy()
        {
            Match3BoardGameLogic.OnInitialized -= HandleOnInitialized;
            Match3BoardGameLogic.OnChangeBoard -= HandleChangeBoard;
            if (loseConditions != null)
            {
                loseConditions.OnLoseChecked -= HandleOnLoseChecked;
                loseConditions.OnNewMove -= HandleOnNewMove;
            }
            if (winConditions != null)
            {
                winConditions.OnWinChecked -= HandleOnWinChecked;
            }
        }

        private void HandleOnLoseChecked()
        {
            loseChecked = true;
        }

        private void HandleOnNewMove()
        {
            // Only a move-based lose condition has a move count to log; other kinds pass silently.
            if (loseConditions is MoveLoseCondition)
            {
                Debug.Log("-- Movements left: " + (loseConditions as MoveLoseCondition).MovesLeft);
            }
        }

        private void HandleOnInitialized()
        {

            SubscribeEvents();
        }

        private void HandleChangeBoard(BoardData oldBoard, BoardData newBoard)
        {
            if (oldBoard != null)
            {
                DesubscribeEvents(oldBoard.LoseCondition, oldBoard.WinCondition);
            }

            if (newBoard != null)
            {
                SubscribeEvents(newBoard.LoseCondition, newBoard.WinCondition);
            }
        }

        private void OnGUI()
        {
            if (winChecked)
            {
                GUI.Label(new Rect(10, 30, 100, 30), "YOU WIN!!!");
            }

            if (loseChecked)
            {
                GUI.Label(new Rect(10, 30, 100, 30), "YOU LOSE :(");
            }

        }

        private void SubscribeEvents()
        {
            // The lose condition comes from the logic's current one, while the win condition comes
            // from the current board data.
            SubscribeEvents(Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition, Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.WinCondition);
        }

        private void SubscribeEvents(AbstractLoseCondition loseCondition, AbstractWinCondition winCondition)
        {
            loseConditions = loseCondition;
            winConditions = winCondition;

            if (loseConditions != null)
            {
                loseConditions.OnLoseChecked += HandleOnLoseChecked;
                loseConditions.OnNewMove += HandleOnNewMove;

            }

            if (winConditions != null)
            {
                winConditions.OnWinChecked += HandleOnWinChecked;
            }
        }

        private void DesubscribeEvents(AbstractLoseCondition loseCondition, AbstractWinCondition winCondition)
        {
            // Detaches from the conditions stored in the fields, which are the ones most recently
            // subscribed.
            if (loseConditions != null)
            {
                loseConditions.OnLoseChecked -= HandleOnLoseChecked;
                loseConditions.OnNewMove -= HandleOnNewMove;
            }

            if (winConditions != null)
            {
                winConditions.OnWinChecked -= HandleOnWinChecked;
            }
        }

    }
}
