/*
 * Shows a timed hint on a match-3 board. Once a set idle time has passed and the board is stable,
 * not being checked and not reshuffling, it picks a possible match and scales its tiles up for a
 * short time, then resets them. The HintLogic coroutine loops the whole time, starting a wait
 * coroutine each pass and then a visual-hint coroutine. All three coroutine handles live in
 * fields, so StopHintLogic can cancel any of them and reset the shown tiles. Game events restart
 * the loop (gesture, restart, board start, unpause, shuffle end) or stop it (win, lose, pause,
 * shuffle start).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Data;
using Pelmelio.Core.Controller;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Input;

namespace Pelmelio.Core.Finder {
    public class HintsController : AbstractController {

        #region inspector
        public bool activateLogging = false;

        /// <summary>
        /// Seconds of idle time before a hint. Every restart resets this timer, so with 20 a hint
        /// appears no sooner than 20 seconds after the last gesture or restart event, and later if
        /// the board is still settling.
        /// </summary>
        public float timeToShowHint = 20f;
        /// <summary>
        /// Seconds the hinted tiles stay enlarged before their scale is reset.
        /// </summary>
        public float hintDuration = 1f;
        /// <summary>
        /// Chooses which PossibleMatchesController query SelectMatchDataForHint uses.
        /// </summary>
        public MatchSelectionMode matchSelectionMode = MatchSelectionMode.FIRST;
        #endregion

        #region private members
        /// <summary>
        /// Each running coroutine is kept by handle because StopHintLogic must stop each one
        /// itself.
        /// </summary>
        private Coroutine showHintLogicCoroutine = null;
        private Coroutine waitForShowHintLogic = null;
        private Coroutine showVisualHintLogic = null;
        /// <summary>
        /// Remembered so the tiles' scale can be reset even when the visual coroutine is stopped
        /// during its wait.
        /// </summary>
        private MatchData lastHintMatch = null;

        private bool showingHint = false;
        #endregion

        #region properties
        public bool ShowingHint {
            get {
                return this.showingHint;
            }
        }
        #endregion

        #region public API
        public void Enable(bool enable) {
            if (enable) {
                this.StartHintLogic();
            } else {
                this.StopHintLogic();
            }
        }
        #endregion

        #region AbstractController
        public override void InitializeController() {
            this.SubscribeEvents();
            this.StartHintLogic();
        }

        /// <summary>
        /// The subscribed events are static, so their delegates would still point at this component
        /// after it is destroyed unless removed here.
        /// </summary>
        protected override void OnDestroy() {
            this.Clean();
        }

        public override void Clean() {
            this.UnsubscriveEvents();
        }

        public virtual void SubscribeEvents() {
            AbstractTileInput.OnGestureRecognized += HandleOnGestureRecognized;
            Match3BoardGameLogic.OnWinFinished += HandleOnWinFinished;
            Match3BoardGameLogic.OnLoseFinished += HandleOnLoseFinished;
            Match3BoardGameLogic.OnRestartGame += HandleOnResetGame;
            Match3BoardGameLogic.OnGamePaused += HandleOnPause;
            Match3BoardGameLogic.OnWinBoard += HandleOnWinBoard;
            Match3BoardGameLogic.OnStartBoard += HandleOnStartBoard;
            Match3BoardGameLogic.OnStableBoard += HandleOnStableBoard;

            BoardShuffleController.OnBoardShuffleDetected += HandleOnBoardShuffleDetected;
            BoardShuffleController.OnBoardShuffleFinished += HandleOnBoardShuffleFinished;
        }

        public virtual void UnsubscriveEvents() {
            AbstractTileInput.OnGestureRecognized -= HandleOnGestureRecognized;
            Match3BoardGameLogic.OnWinFinished -= HandleOnWinFinished;
            Match3BoardGameLogic.OnLoseFinished -= HandleOnLoseFinished;
            Match3BoardGameLogic.OnRestartGame -= HandleOnResetGame;
            Match3BoardGameLogic.OnGamePaused -= HandleOnPause;
            Match3BoardGameLogic.OnWinBoard -= HandleOnWinBoard;
            Match3BoardGameLogic.OnStartBoard -= HandleOnStartBoard;
            Match3BoardGameLogic.OnStableBoard -= HandleOnStableBoard;

            BoardShuffleController.OnBoardShuffleDetected -= HandleOnBoardShuffleDetected;
            BoardShuffleController.OnBoardShuffleFinished -= HandleOnBoardShuffleFinished;
        }
        #endregion

        #region protected logic
        /// <summary>
        /// Asks for a possible match in the configured mode, then picks one of its matchesData
        /// entries at random. The integer Random.Range excludes its upper bound, so a Count of 3
        /// gives index 0, 1 or 2. Returns null when the controller finds no match.
        /// </summary>
        protected virtual MatchData SelectMatchDataForHint() {
            PossibleMatchData possibleMatch = null;
            MatchData dataForHint = null;

            switch (this.matchSelectionMode) {
                case MatchSelectionMode.FIRST:
                    possibleMatch = Singleton<ControllerManager>.Instance.GetController<Pelmelio.Core.Controller.PossibleMatchesController>().GetFirstPossibleMatch();
                    break;

                case MatchSelectionMode.RANDOM:
                    possibleMatch = Singleton<ControllerManager>.Instance.GetController<Pelmelio.Core.Controller.PossibleMatchesController>().GetRandomPossibleMatch();
                    break;

                case MatchSelectionMode.BEST:
                    possibleMatch = Singleton<ControllerManager>.Instance.GetController<Pelmelio.Core.Controller.PossibleMatchesController>().GetBestPossibleMatch();
                    break;
            }
            if (possibleMatch != null) {
                dataForHint = possibleMatch.matchesData[UnityEngine.Random.Range(0, possibleMatch.matchesData.Count)];
            }

            return dataForHint;
        }

        /// <summary>
        /// Ends only after the delay and then each board condition in turn. Each condition is
        /// polled once per frame until it clears.
        /// </summary>
        protected virtual IEnumerator WaitForShowHintLogic() {
            yield return new WaitForSeconds(this.timeToShowHint);

            while (!Singleton<StabilityChecker>.Instance.IsStable()) {
                yield return null;
            }

            while (Singleton<Match3BoardGameLogic>.Instance.IsCheckingStableBoard) {
                yield return null;
            }

            while (Singleton<ControllerManager>.Instance.GetController<BoardShuffleController>().IsBoardReshuffling) {
                yield return null;
            }
        }

        protected virtual IEnumerator ShowVisualHintLogic(MatchData match) {
            // Stored before the tiles are scaled so that StopLastHintShowing can undo a hint that
            // is interrupted mid-way.
            this.lastHintMatch = match;
            PlayVisualHint(match);
            yield return new WaitForSeconds(this.hintDuration);
            StopVisualHint(match);
        }

        /// <summary>
        /// Scaling multiplies the current scale, while StopVisualHint sets it back to Vector3.one.
        /// A tile at scale 1 becomes 1.2 and then returns to 1.
        /// </summary>
        protected virtual void PlayVisualHint(MatchData match) {
            for (int i = 0; i < match.tiles.Count; i++) {
                if (match != null && match.tiles[i] != null) {
                    match.tiles[i].transform.localScale *= 1.2f;
                }
            }
        }

        protected virtual void StopVisualHint(MatchData match) {
            foreach (var tile in match.tiles) {
                if (tile == null) {
                    continue;
                }

                tile.transform.localScale = Vector3.one;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Stopping first keeps a single loop running and resets any visible hint, so each call
        /// restarts the full idle wait.
        /// </summary>
        private void StartHintLogic() {
            this.StopHintLogic();
            this.showHintLogicCoroutine = this.StartCoroutine(this.HintLogic());
        }

        /// <summary>
        /// The wait and visual coroutines were started on their own by StartCoroutine, so they are
        /// stopped through their own handles rather than together with the outer loop.
        /// </summary>
        private void StopHintLogic() {
            if (activateLogging) {
                Debug.Log("[HintsController] StopHintLogic");
            }

            if (this.showHintLogicCoroutine != null) {
                this.StopCoroutine(this.showHintLogicCoroutine);
                this.showHintLogicCoroutine = null;
            }

            if (this.waitForShowHintLogic != null) {
                this.StopCoroutine(this.waitForShowHintLogic);
                this.waitForShowHintLogic = null;
            }

            if (this.showVisualHintLogic != null) {
                this.StopCoroutine(this.showVisualHintLogic);
                this.showVisualHintLogic = null;
            }

            this.StopLastHintShowing();
        }

        /// <summary>
        /// When no match is found it logs an error and returns, and the loop goes on to its next
        /// wait.
        /// </summary>
        private void PlayHintShowing() {
            var matchForHint = this.SelectMatchDataForHint();

            if (matchForHint == null) {
                Debug.LogError("POSSIBLE MATCH NOT FOUND!!");
                return;
            }

            this.showVisualHintLogic = this.StartCoroutine(this.ShowVisualHintLogic(matchForHint));
        }

        private void StopLastHintShowing() {
            if (this.lastHintMatch != null) {
                this.StopVisualHint(this.lastHintMatch);
            }
        }
        #endregion

        #region coroutines
        private IEnumerator HintLogic() {
            if (activateLogging) {
                Debug.Log("[HintsController] HintLogic");
            }

            // Each pass waits, starts the visual hint without waiting for it to end, and yields
            // one frame. While the player stays idle, a hint therefore repeats about every
            // timeToShowHint seconds.
            while (true) {
                this.waitForShowHintLogic = this.StartCoroutine(this.WaitForShowHintLogic());
                yield return this.waitForShowHintLogic;
                this.PlayHintShowing();
                yield return null;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Any recognized gesture counts as activity and restarts the idle timer.
        /// </summary>
        private void HandleOnGestureRecognized(AbstractTileInput tileInput) {
            this.StartHintLogic();
        }

        private void HandleOnLoseFinished() {
            this.StopHintLogic();
        }

        private void HandleOnWinFinished() {
            this.StopHintLogic();
        }

        private void HandleOnResetGame() {
            this.StartHintLogic();
        }

        /// <summary>
        /// Pausing stops everything, and unpausing starts a fresh full wait rather than resuming
        /// the old one.
        /// </summary>
        private void HandleOnPause(bool pause) {
            if (pause) {
                this.StopHintLogic();
            } else {
                this.StartHintLogic();
            }
        }

        private void HandleOnStartBoard(BoardData obj) {
            this.StartHintLogic();
        }

        private void HandleOnWinBoard(BoardData obj) {
            this.StopHintLogic();
        }

        private void HandleOnBoardShuffleDetected() {
            this.StopHintLogic();
        }

        private void HandleOnBoardShuffleFinished() {
            this.StartHintLogic();
        }

        /// <summary>
        /// Only resets the enlarged tiles, while the hint loop and its timer keep running.
        /// </summary>
        private void HandleOnStableBoard() {
            this.StopLastHintShowing();
        }
        #endregion
    }
}
