/*
 * Runs one match-3 play session. On Start it applies an optional test chapter and level, then
 * loads and starts the board through Match3BoardGameLogic and enables tile input. It also
 * subscribes to move updates from the current lose condition. It keeps the running score and
 * converts it to a 0–3 star rating against fixed thresholds. Board results are relayed through
 * static events: win and lose finishes become OnGameOverWin and OnGameOverLose, each new move
 * becomes OnRemainingMovesChanged, and each AddScore becomes OnScoreUpdated.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Pelmelio.Core.Utils;
using DG.Tweening;
using Pelmelio.Core.Input;

using System.Collections;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;

namespace Pelmelio.Core {
    public class GameManager : Singleton<GameManager> {
        /// <summary>
        /// These events are static, so listeners subscribe without a GameManager reference and stay
        /// attached until they unsubscribe.
        /// </summary>
        public static event Action OnGameOverWin;
        public static event Action OnGameOverLose;
        public static event Action<float> OnScoreUpdated;
        public static event Action<int> OnRemainingMovesChanged;

        public bool CombosEnabled;
        /// <summary>
        /// Start copies these two values into LevelManager only when TestLevel is set and neither
        /// value is -1; -1 leaves LevelManager's own selection in place.
        /// </summary>
        public int currentLevel = -1;
        public int currentChapter = -1;
        protected float currentScore = 0;

        public const float STARS_LEVEL_1 = 5000f;
        public const float STARS_LEVEL_2 = 10000f;
        public const float STARS_LEVEL_3 = 20000f;
        public bool TestLevel;

        protected virtual void Awake () {
            Application.targetFrameRate = 300;
        }

        protected virtual void Start () {
            RegisterSounds ();
            if (TestLevel && currentLevel != -1 && currentChapter != -1) {
                LevelManager.Instance.CurrentChapter = currentChapter;
                LevelManager.Instance.CurrentLevel = currentLevel;
            }

            // StartCoroutine runs StartGame up to its first yield at once, so the level is loaded
            // and started before the lose condition is checked below.
            StartCoroutine (StartGame ());
            // Only a level with a lose condition reports moves. This handler is removed in
            // OnDisabled, not in OnDisable.
            if(Match3BoardGameLogic.Instance.CurrentLoseCondition!=null){
                Match3BoardGameLogic.Instance.CurrentLoseCondition.OnNewMove += HandleOnNewMove;
            }
        }

        protected virtual void HandleOnNewMove(){
            if(OnRemainingMovesChanged!=null){
                // Forwards the value of GetRemainingMoves, which is -1 on timed levels.
                OnRemainingMovesChanged(GetRemainingMoves());
            }
        }

        public float CurrentScore {
            get{
                return currentScore;
            }
        }

        public float Stars {
            get {
                return CalculateStars (currentScore);
            }
        }

        protected virtual void OnEnable () {
            Match3BoardGameLogic.OnWinFinished += HandleOnWinFinished;
            Match3BoardGameLogic.OnLoseFinished += HandleOnLoseFinished;
        }

        /// <summary>
        /// This method name is not Unity's OnDisable, so the engine never calls it by itself;
        /// OnDisable below releases the static win/lose handlers that OnEnable adds.
        /// </summary>
        protected virtual void OnDisabled () {
            Match3BoardGameLogic.OnWinFinished -= HandleOnWinFinished;
             Match3BoardGameLogic.OnLoseFinished -= HandleOnLoseFinished;

           if(Match3BoardGameLogic.Instance.CurrentLoseCondition!=null){
                Match3BoardGameLogic.Instance.CurrentLoseCondition.OnNewMove -= HandleOnNewMove;
            }
        }

        protected virtual void OnDisable () {
            Match3BoardGameLogic.OnWinFinished -= HandleOnWinFinished;
            Match3BoardGameLogic.OnLoseFinished -= HandleOnLoseFinished;
        }

        protected virtual void HandleOnLoseFinished () {
            Debug.Log ("[GameManager] OnLoseFinished ");
            if (OnGameOverLose != null) {
                OnGameOverLose ();
            }
        }

        protected virtual void HandleOnWinFinished () {
            Debug.Log ("[GameManager] OnWinFinished ");
            if (OnGameOverWin != null) {
                OnGameOverWin ();
            }
        }

        IEnumerator StartGame () {
            FindObjectOfType<Match3BoardGameLogic> ().LoadLevel ();
            FindObjectOfType<Match3BoardGameLogic> ().ShowHideBoard (true);
            FindObjectOfType<Match3BoardGameLogic> ().StartGame ();
            AbstractTileInput.Instance.EnableInput ();
            yield return null;
        }

        /// <summary>
        /// Listeners receive the new total, not pointsToAdd. A negative value lowers the score.
        /// </summary>
        public virtual void AddScore (float pointsToAdd) {
            currentScore += pointsToAdd;

            if (OnScoreUpdated != null) {
                OnScoreUpdated (currentScore);
            }
        }

        public virtual void ResetScore () {
            // Does not raise OnScoreUpdated, so listeners keep the old total until the next
            // AddScore.
            currentScore = 0;
        }

        public virtual int GetTotalDropTiles (){
            if(Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition!=null){
                // Any non-null win condition is read as a DropTileWinCondition, and its MinDrops
                // is truncated to int. The result is -1 when there is no win condition.
                return (int)((DropTileWinCondition)Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition).MinDrops;
            }
            return -1;
        }

        public virtual int GetCurrentTotalRescuePet(){
            if(Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition!=null){
                return Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition.GetObjectivesLeft();
            }
            return 0;
        }

        /// <summary>
        /// Timed levels and levels without a lose condition both give -1. Any other condition is
        /// read as a MoveLoseCondition.
        /// </summary>
        public virtual int GetRemainingMoves (){
            if((Match3BoardGameLogic.Instance.CurrentLoseCondition is TimeLoseCondition) ){
                return -1;
            }

            if(Match3BoardGameLogic.Instance.CurrentLoseCondition!=null ){
                return ((MoveLoseCondition)Match3BoardGameLogic.Instance.CurrentLoseCondition).MovesLeft;
            }
            return -1;
        }

        public virtual void RetryLevel () {
            Debug.Log ("-------------");
        }

        /// <summary>
        /// Example: 12000 reaches STARS_LEVEL_2 but not STARS_LEVEL_3, so it gives 2. A score of
        /// 4999 gives 0, and exactly 5000 gives 1. The result is always 0 to 3.
        /// </summary>
        public virtual float CalculateStars (float score) {
            float t = 0;

            if (score >= STARS_LEVEL_3) {
                t = 3;
            } else if (score >= STARS_LEVEL_2) {
                t = 2;
            } else if (score >= STARS_LEVEL_1) {
                t = 1;
            }

            return t;
        }

        /// <summary>
        /// Empty hook, called first in Start before the level loads.
        /// </summary>
        public virtual void RegisterSounds () {
        }

    }
}
