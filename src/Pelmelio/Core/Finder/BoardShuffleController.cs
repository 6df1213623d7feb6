/*
 * Watches the match-3 board and reshuffles its tiles when no move is left, running the reshuffle
 * as a timed coroutine sequence with events and overridable hooks. A stable-board notification
 * calls CheckBoard, which restarts CheckBoardLogic. After a short delay, that coroutine checks
 * that the board is ready and locks it through IsBoardReshuffling. It then records ShuffleInfo
 * entries, waits, raises the In event and runs InCoroutine. Next, ReshuffleBoard swaps tiles over
 * several passes, after which the Finished and Out events are raised and OutCoroutine runs. If no
 * colour has enough tiles to ever match, the run instead ends in ReshuffleFailed. Lose, win,
 * game-over and board-change notifications pause the controller, which stops pending runs and
 * releases the lock.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Types;
using Pelmelio.Core.Data;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;

namespace Pelmelio.Core.Finder
{
    /// <summary>
    /// Subclasses hook in through InCoroutine, OutCoroutine, WaitForReshuffle,
    /// ReshuffleFailedAction and IsValidPieceToShuffle.
    /// </summary>
    public class BoardShuffleController : AbstractController
    {
        #region Static events
        /// <summary>
        /// Raised right after OnBoardShuffleStarted, at the start of the same run.
        /// </summary>
        public static event Action OnBoardShuffleDetected;
        public static event Action OnBoardShuffleStarted;
        public static event Action OnBoardShuffleFinished;
        public static event Action<List<ShuffleInfo>> OnBoardShuffleIn;
        public static event Action<List<ShuffleInfo>> OnBoardShuffleOut;
        /// <summary>
        /// Raised after ReshuffleFailedAction has run, both when no colour can form a match and
        /// when ReshuffleBoard reports failure.
        /// </summary>
        public static event Action OnBoardShuffleFailed;
        #endregion Static events

        /// <summary>
        /// Built by CheckBoardLogic before tiles move and completed by ReshuffleBoard with each
        /// tile's final piece; a direct ReshuffleBoard call reuses whatever the last run left here.
        /// </summary>
        protected List<ShuffleInfo> shuffles;

        /// <summary>
        /// Number of passes ReshuffleBoard makes at most; with 0 no pass runs and it returns false.
        /// </summary>
        public int maxReshuffleTires = 5;
        /// <summary>
        /// Seconds WaitForReshuffle waits before it starts polling board stability.
        /// </summary>
        public float timeToNextReshuffle = 2f;
        public bool activateLogging = false;
        /// <summary>
        /// Picks the strategy used by Shuffle.
        /// </summary>
        public ShuffleMode shuffleMode = ShuffleMode.RemovingMatches;

        /// <summary>
        /// Index of the pass in progress; from the second pass (value 1) on, SelectCandidate
        /// applies its extra filter.
        /// </summary>
        private int currentInteration = -1;

        private Match3BoardGameLogic logic;
        private bool pauseNextReshuffle = false;
        protected bool isReshuffleling = false;

        /// <summary>
        /// Kept so StopCheckBoardLogic can halt a run and its wait midway.
        /// </summary>
        private Coroutine checkBoardLogicCoroutine;
        private Coroutine waitForReshuffleCoroutine;

        protected Coroutine inCourutine;
        protected Coroutine outCourutine;

        /// <summary>
        /// Guards the OnStableBoard subscription so it is added at most once and removed only if
        /// added.
        /// </summary>
        private bool registeredStableBoard;
        /// <summary>
        /// While true, CheckBoard and ForceReshuffle return at once.
        /// </summary>
        private bool paused;
        /// <summary>
        /// Refilled on every pass with the tiles of the pieces being shuffled, for IsAnyTileMoving.
        /// </summary>
        private List<DefaultTile> potentialTilesMoving = new List<DefaultTile>();

        /// <summary>
        /// Lock held from the readiness check of a run until its end; while set, new CheckBoard and
        /// ForceReshuffle calls are ignored and IsBoardReadyToCheck fails.
        /// </summary>
        public bool IsBoardReshuffling { get; set; }

        /// <summary>
        /// Falls back to the singleton instance when nothing has been assigned.
        /// </summary>
        protected Match3BoardGameLogic Logic
        {
            get
            {
                if (logic == null)
                {
                    logic = Singleton<Match3BoardGameLogic>.Instance;
                }

                return logic;
            }
            set
            {
                logic = value;
            }
        }

        public bool PauseNextReshuffle
        {
            get { return pauseNextReshuffle; }
            set { pauseNextReshuffle = value; }
        }

        /// <summary>
        /// Stable-board checks start now only if the logic is ready and has reshuffling enabled;
        /// otherwise the decision waits for OnInitialized. The other handlers are subscribed either
        /// way.
        /// </summary>
        private void Start()
        {
            if (Singleton<Match3BoardGameLogic>.Instance.IsReady)
            {
                if (Singleton<Match3BoardGameLogic>.Instance.BoardReshuffleEnabled)
                {
                    RegisterStableBoard();
                }
            }
            else
            {
                Match3BoardGameLogic.OnInitialized += HandleOnInitialized;
            }

            Match3BoardGameLogic.OnChangeBoard += HandleOnChangeBoard;
            Match3BoardGameLogic.OnLosePending += HandleOnLosePending;
            Match3BoardGameLogic.OnWinBoard += HandleOnWinBoard;
            Match3BoardGameLogic.OnGameOver += HandleOnGameOver;

            Logic = Singleton<Match3BoardGameLogic>.Instance;
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so every subscription
        /// can be dropped unconditionally.
        /// </summary>
        protected override void OnDestroy()
        {
            UnregisterStableBoard();

            Match3BoardGameLogic.OnInitialized -= HandleOnInitialized;
            Match3BoardGameLogic.OnChangeBoard -= HandleOnChangeBoard;
            Match3BoardGameLogic.OnLosePending -= HandleOnLosePending;
            Match3BoardGameLogic.OnWinBoard -= HandleOnWinBoard;
            Match3BoardGameLogic.OnGameOver -= HandleOnGameOver;
        }

        /// <summary>
        /// Waits the configured seconds, then frame by frame until the StabilityChecker reports a
        /// stable board and PauseNextReshuffle is cleared, then one more frame.
        /// </summary>
        protected virtual IEnumerator WaitForReshuffle()
        {
            yield return new WaitForSeconds(timeToNextReshuffle);

            while (!Singleton<StabilityChecker>.Instance.IsStable())
            {
                yield return null;
            }

            while (pauseNextReshuffle)
            {
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Default hook only yields one frame; subclasses can play the leaving animation here
        /// before tiles are swapped.
        /// </summary>
        protected virtual IEnumerator InCoroutine(List<ShuffleInfo> shuffles)
        {
            yield return null;
        }

        /// <summary>
        /// Default hook yields one frame; runs after the swap and the Finished event.
        /// </summary>
        protected virtual IEnumerator OutCoroutine(List<ShuffleInfo> shuffles)
        {
            yield return null;
        }

        /// <summary>
        /// Default failure response: asks the game logic to try ending the game as lost.
        /// </summary>
        protected virtual void ReshuffleFailedAction()
        {
            Logic.TryLoseGame();
        }

        /// <summary>
        /// Holds for any piece whose tile exists and has CanBeMovedOnReshuffle set.
        /// </summary>
        protected virtual bool IsValidPieceToShuffle(Match3BoardPiece piece, bool forced = false)
        {
            return piece != null && piece.Tile != null && piece.Tile.CanBeMovedOnReshuffle
                || piece != null && piece.Tile != null && piece.Tile.CanBeMovedOnReshuffle && forced && piece.Tile.TileType == TileType.NORMAL;
        }

        /// <summary>
        /// Flags as moving the tile of each ShuffleInfo whose IsShuffled is true.
        /// </summary>
        protected virtual void ExecuteChangeAnimation(List<ShuffleInfo> shuffles)
        {
            for (int i = 0; i < shuffles.Count; i++)
            {
                ShuffleInfo shuffle = shuffles[i];
                if (shuffle.IsShuffled)
                {
                    shuffles[i].tile.IsMoving = true;
                }
            }
        }

        /// <summary>
        /// Runs CheckBoardLogic with forceReshuffle set, so the readiness check is skipped and
        /// Shuffle_RemovingMatches keeps swapping even when moves exist. The callback only fires if
        /// some colour has enough tiles to match.
        /// </summary>
        public void ForceReshuffle(Action<bool, List<ShuffleInfo>> onFinishReshuffle = null)
        {
            if (IsBoardReshuffling || paused)
            {
                return;
            }

            // Stops a run that is still in its initial delay, so only one run goes on.
            if (checkBoardLogicCoroutine != null)
            {
                StopCoroutine(checkBoardLogicCoroutine);
            }
            checkBoardLogicCoroutine = StartCoroutine(CheckBoardLogic(true, onFinishReshuffle));
        }

        /// <summary>
        /// Each call restarts the 0.3 s delay, so a burst of stable-board events leads to one
        /// check; a run already past the delay holds the lock and is left alone.
        /// </summary>
        public void CheckBoard()
        {
            if (activateLogging)
                Debug.Log("[BoardShuffleController] CheckBoard");

            if (IsBoardReshuffling || paused)
            {
                return;
            }

            if (checkBoardLogicCoroutine != null)
            {
                StopCoroutine(checkBoardLogicCoroutine);
            }
            checkBoardLogicCoroutine = StartCoroutine(CheckBoardLogic());
        }

        /// <summary>
        /// Releasing the lock here keeps a run halted midway from leaving IsBoardReshuffling set.
        /// </summary>
        private void StopCheckBoardLogic()
        {
            if (checkBoardLogicCoroutine != null)
            {
                StopCoroutine(checkBoardLogicCoroutine);
                checkBoardLogicCoroutine = null;
            }

            if (waitForReshuffleCoroutine != null)
            {
                StopCoroutine(waitForReshuffleCoroutine);
                waitForReshuffleCoroutine = null;
            }

            UnlockBoard();
        }

        /// <summary>
        /// Whole detect-and-reshuffle sequence; forceReshuffle also reaches ReshuffleBoard, and
        /// onFinishReshuffle goes to RaiseOnBoardShuffleFinished.
        /// </summary>
        private IEnumerator CheckBoardLogic(bool forceReshuffle = false, Action<bool, List<ShuffleInfo>> onFinishReshuffle = null)
        {
            // Delay that lets repeated CheckBoard calls cancel this run before it does anything.
            yield return new WaitForSeconds(0.3f);

            if (activateLogging)
                Debug.LogError("[BoardShuffleController] Checking Board");

            if (IsBoardReadyToCheck() || forceReshuffle)
            {
                // Locked before the slow steps so further checks are ignored until the run ends.
                LockBoardToReshuffle();

                // When no colour count reaches MinTiles, no arrangement can match: with MinTiles 3
                // and counts {2, 2} this goes to the failure branch.
                if (CanHasPossibleMatches())
                {
                    if (activateLogging)
                        Debug.LogError("[BoardShuffleController] NO MATCHES FOUND! Reshuffing");

                    isReshuffleling = true;

                    // Captured before any swap so each entry keeps the piece its tile started on.
                    shuffles = GenerateShuffleInfo();
                    RaiseOnBoardShuffleStarted(shuffles);
                    waitForReshuffleCoroutine = StartCoroutine(WaitForReshuffle());
                    yield return waitForReshuffleCoroutine;
                    RaiseOnBoardShuffleIn(shuffles);
                    inCourutine = StartCoroutine(InCoroutine(shuffles));
                    yield return inCourutine;

                    // Null pieces means the whole board is gathered again in every pass.
                    bool successReshuffle = ReshuffleBoard(null, false, forceReshuffle);

                    yield return new WaitForEndOfFrame();
                    if (activateLogging)
                        Debug.Log("[BoardShuffleController] OnBoardShuffleFinished");

                    // Reports the result before the Out event; on failure this also triggers
                    // ReshuffleFailed.
                    RaiseOnBoardShuffleFinished(successReshuffle, onFinishReshuffle);

                    RaiseOnBoardShuffleOut(shuffles);
                    outCourutine = StartCoroutine(OutCoroutine(shuffles));
                    yield return outCourutine;

                    if (activateLogging)
                        Debug.Log("[BoardShuffleController] Succes in reshuffle = " + successReshuffle);

                }
                else
                {
                    if (activateLogging)
                        Debug.Log("[BoardShuffleController] Can't has possible matches.");

                    waitForReshuffleCoroutine = StartCoroutine(WaitForReshuffle());
                    yield return waitForReshuffleCoroutine;
                    ReshuffleFailed();
                }

                // The lock is released before the game logic is asked to check the board again, so
                // a new check can start.
                UnlockBoard();
                Singleton<Match3BoardGameLogic>.Instance.TryCheckStableBoard();

                yield return null;
            }
            
            if (activateLogging)
                Debug.Log("[BoardShuffleController] Board Safe");
            yield return null;
        }

        #region Events
        /// <summary>
        /// Started and Detected are both raised at the start of a run, in that order.
        /// </summary>
        protected void RaiseOnBoardShuffleStarted(List<ShuffleInfo> shuffleInfo)
        {
            if (OnBoardShuffleStarted != null)
            {
                OnBoardShuffleStarted();
            }

            if (OnBoardShuffleDetected != null)
            {
                OnBoardShuffleDetected();
            }
        }

        /// <summary>
        /// Order is global event, then the caller's callback with the recorded shuffles, then
        /// failure handling when success is false.
        /// </summary>
        protected void RaiseOnBoardShuffleFinished(bool success, Action<bool, List<ShuffleInfo>> onFinishReshuffle = null)
        {
            if (OnBoardShuffleFinished != null)
            {
                OnBoardShuffleFinished();
            }

            if (onFinishReshuffle != null)
            {
                onFinishReshuffle(success, this.shuffles);
            }

            if (!success)
            {
                ReshuffleFailed();
            }
        }

        protected void RaiseOnBoardShuffleIn(List<ShuffleInfo> shuffles)
        {
            if (OnBoardShuffleIn != null)
            {
                OnBoardShuffleIn(shuffles);
            }
        }

        protected void RaiseOnBoardShuffleOut(List<ShuffleInfo> shuffles)
        {
            if (OnBoardShuffleOut != null)
            {
                OnBoardShuffleOut(shuffles);
            }
        }
        #endregion Events

        /// <summary>
        /// Runs passes until one leaves a possible move and no ready-made match, or until
        /// maxReshuffleTires passes are spent. With 5 tries, if pass 1 leaves moves but also a
        /// match and pass 2 leaves moves and none, it stops after pass 2 and returns true. The
        /// result reflects only the last pass's possible-move check. Swapped pieces from all passes
        /// are collected.
        /// </summary>
        public bool ReshuffleBoard(List<Match3BoardPiece> boardPieces = null, bool immediate = false, bool forced = false)
        {
            List<Match3BoardPiece> reshuffledPieces = new List<Match3BoardPiece>();
            int interationCount = 0;
            bool successfullReshuffle = false;
            bool hasMatches = false;
            while (interationCount < maxReshuffleTires)
            {
                if (activateLogging)
                    Debug.LogError("[BoardShuffleController] Iteration = " + interationCount);

                currentInteration = interationCount;
                reshuffledPieces.AddRange(ReshuffleBoardPass(boardPieces, immediate, forced));

                successfullReshuffle = HasPossibleMatches();
                hasMatches = HasMatches();
                interationCount++;

                if (successfullReshuffle && !hasMatches)
                {
                    break;
                }
            }

            // Each swapped piece's Tile is read after all passes, so the ShuffleInfo of that tile
            // points at the piece holding it now; tiles on pieces that never swapped keep no final
            // piece.
            SetFinalBoardPieceInShuffles(shuffles, reshuffledPieces);

            return successfullReshuffle;
        }

        /// <summary>
        /// One entry per piece whose tile can move on reshuffle, from the given list or from every
        /// piece on the board.
        /// </summary>
        private List<ShuffleInfo> GenerateShuffleInfo(List<Match3BoardPiece> boardPieces = null)
        {
            List<Match3BoardPiece> appliesBoardPieces = boardPieces;

            if (boardPieces == null)
            {
                appliesBoardPieces = new List<Match3BoardPiece>();
                Logic.CurrentBoardData.ApplyActionToAll((piece) =>
                {
                    appliesBoardPieces.Add(piece);
                }, true);
            }

            List<ShuffleInfo> shuffleInfos = new List<ShuffleInfo>();

            for (int i = 0; i < appliesBoardPieces.Count; i++)
            {
                Match3BoardPiece boardPiece = appliesBoardPieces[i];
                DefaultTile tile = boardPiece.Tile;

                if (tile != null && tile.CanBeMovedOnReshuffle)
                {
                    var shuffleInfo = new ShuffleInfo();
                    shuffleInfo.tile = tile;
                    shuffleInfo.initialBoardPiece = boardPiece;
                    shuffleInfos.Add(shuffleInfo);
                }
            }

            return shuffleInfos;
        }

        /// <summary>
        /// Linear search per piece; a tile without an entry is skipped.
        /// </summary>
        private void SetFinalBoardPieceInShuffles(List<ShuffleInfo> shuffles, List<Match3BoardPiece> boardPieces)
        {
            if (shuffles == null || shuffles.Count == 0)
            {
                return;
            }

            for (int i = 0; i < boardPieces.Count; i++)
            {
                Match3BoardPiece boardPiece = boardPieces[i];
                DefaultTile tile = boardPiece.Tile;

                ShuffleInfo shuffleInfo = shuffles.FirstOrDefault((si) => { return si.tile == tile; });

                if (shuffleInfo == null) continue;

                shuffleInfo.finalBoardPiece = boardPiece;
            }
        }

        /// <summary>
        /// Filters the pieces, records their tiles as potentially moving, then hands them to the
        /// configured strategy.
        /// </summary>
        private List<Match3BoardPiece> ReshuffleBoardPass(List<Match3BoardPiece> boardPieces, bool immediate = false, bool forced = false)
        {
            if (activateLogging)
                Debug.Log("[BoardShuffleController] ReshuffleBoard");

            List<Match3BoardPiece> validPiecesToShuffle = new List<Match3BoardPiece>();

            if (boardPieces != null)
            {
                for (int i = 0; i < boardPieces.Count; i++)
                {
                    if (IsValidPieceToShuffle(boardPieces[i], forced))
                    {
                        validPiecesToShuffle.Add(boardPieces[i]);
                    }
                }
            }
            else
            {
                Logic.CurrentBoardData.ApplyActionToAll((piece) =>
                {
                    if (IsValidPieceToShuffle(piece, forced))
                    {
                        validPiecesToShuffle.Add(piece);
                    }
                }, true);
            }

            RegisterTilesMoving(validPiecesToShuffle);

            return Shuffle(validPiecesToShuffle, immediate, forced);
        }

        /// <summary>
        /// A mode without a case returns null.
        /// </summary>
        public List<Match3BoardPiece> Shuffle(List<Match3BoardPiece> boardPieces, bool immediate = false, bool forced = false)
        {
            List<Match3BoardPiece> reshuffledPieces = null;

            switch (shuffleMode)
            {
                case ShuffleMode.Random:
                    reshuffledPieces = Shuffle_Random(boardPieces, immediate, forced);
                    break;
                case ShuffleMode.RemovingMatches:
                    reshuffledPieces = Shuffle_RemovingMatches(boardPieces, immediate, forced);
                    break;
                default:
                    break;
            }

            return reshuffledPieces;
        }

        /// <summary>
        /// Fisher–Yates walk applied directly to the board: for 3 pieces, n = 2 swaps with a random
        /// k in 0..2, then n = 1 with k in 0..1. k can equal n, and each swap still adds both
        /// pieces to the result.
        /// </summary>
        private List<Match3BoardPiece> Shuffle_Random(List<Match3BoardPiece> list, bool immediate = false, bool forced = false)
        {
            List<Match3BoardPiece> changedPieces = new List<Match3BoardPiece>();

            System.Random rng = new System.Random();
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                changedPieces.Add(list[k]);
                changedPieces.Add(list[n]);

                ChangeTiles(list[k], list[n], immediate);
            }

            return changedPieces;
        }

        /// <summary>
        /// Works on a copy: takes the first piece, picks a partner, removes both and swaps them.
        /// The loop ends when fewer than two pieces remain or, unless forced, as soon as a possible
        /// move exists; this is checked before every swap. A piece with no tile or no partner is
        /// dropped unswapped.
        /// </summary>
        private List<Match3BoardPiece> Shuffle_RemovingMatches(List<Match3BoardPiece> boardPieces, bool immediate, bool forced)
        {
            var shiftedTiles = new List<Match3BoardPiece>();
            shiftedTiles.AddRange(boardPieces);

            List<Match3BoardPiece> changedPieces = new List<Match3BoardPiece>();
            while (shiftedTiles.Count > 1 && (!HasPossibleMatches() || forced))
            {
                Match3BoardPiece boardPiece1 = shiftedTiles[0];
                shiftedTiles.Remove(boardPiece1);

                DefaultTile tile1 = boardPiece1.Tile;

                if (tile1 == null) continue;

                if (activateLogging) Debug.Log("===== Try to change " + tile1.BoardPiece.name + "Color = " + tile1.TileColor);

                DefaultTile tile2 = SelectCandidate(tile1, shiftedTiles);

                if (tile2 == null) continue;

                shiftedTiles.Remove(tile2.BoardPiece);
                if (activateLogging) Debug.Log("===== Changed " + tile1.BoardPiece.name + "(" + tile1.TileColor + ")" + " <-> " + tile2.BoardPiece.name + "(" + tile2.TileColor + ")");

                changedPieces.Add(tile1.BoardPiece);
                changedPieces.Add(tile2.BoardPiece);
                ChangeTiles(tile1.BoardPiece, tile2.BoardPiece, immediate);
            }

            return changedPieces;
        }

        /// <summary>
        /// Narrows the candidates to other colours, then drops those
        /// GM3Utils.GetMatchingBoardPieces reports for the tile, and from the second pass on drops
        /// those failing RemoveMatchingTilesWhenChanged. Any empty step returns null; otherwise one
        /// survivor is picked uniformly, since Random.Range with ints excludes the upper bound.
        /// </summary>
        private DefaultTile SelectCandidate(DefaultTile tile, List<Match3BoardPiece> boardPieces)
        {
            List<Match3BoardPiece> resultList = RemoveSameColorTiles(tile, boardPieces);

            if (activateLogging) GM3Utils.LogBoardPieces("--- Removed same color:", resultList);
            if (resultList == null || resultList.Count == 0) return null;

            resultList = RemoveMatchingTiles(tile, resultList);

            if (activateLogging) GM3Utils.LogBoardPieces("--- Removed matching tiles:", resultList);
            if (resultList == null || resultList.Count == 0) return null;

            if (currentInteration >= 1)
            {
                resultList = RemoveMatchingTilesWhenChanged(tile, resultList);
                if (activateLogging) GM3Utils.LogBoardPieces("--- Remove matching tiles when changed:", resultList);

                if (resultList == null || resultList.Count == 0) return null;
            }

            return resultList[UnityEngine.Random.Range(0, resultList.Count)].Tile;
        }

        private void ChangeTiles(Match3BoardPiece srcBP, Match3BoardPiece dstBP, bool immediate = false)
        {
            Logic.CurrentBoardData.SwitchTiles(srcBP, dstBP, immediate);
        }

        /// <summary>
        /// Reads each piece's tile colour, so every listed piece must have a tile.
        /// </summary>
        private List<Match3BoardPiece> RemoveSameColorTiles(DefaultTile tile, List<Match3BoardPiece> boardPieces)
        {
            List<Match3BoardPiece> resultList = new List<Match3BoardPiece>();

            for (int i = 0; i < boardPieces.Count; i++)
            {
                Match3BoardPiece bp = boardPieces[i];
                if (bp.Tile.TileColor != tile.TileColor)
                {
                    resultList.Add(bp);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Except also removes duplicate pieces from the result.
        /// </summary>
        private List<Match3BoardPiece> RemoveMatchingTiles(DefaultTile tile, List<Match3BoardPiece> boardPieces)
        {
            List<Match3BoardPiece> toRemove = GM3Utils.GetMatchingBoardPieces(tile, boardPieces);
            return boardPieces.Except(toRemove).ToList();
        }

        /// <summary>
        /// Keeps a candidate only if, checking its tile against the candidates plus the original
        /// piece, GM3Utils does not report the original piece as matching.
        /// </summary>
        private List<Match3BoardPiece> RemoveMatchingTilesWhenChanged(DefaultTile tile, List<Match3BoardPiece> boardPieces)
        {
            List<Match3BoardPiece> piecesToCheck = new List<Match3BoardPiece>();
            piecesToCheck.AddRange(boardPieces);

            List<Match3BoardPiece> result = new List<Match3BoardPiece>();
            List<Match3BoardPiece> matchedPieces;

            Match3BoardPiece originalPiece = tile.BoardPiece;

            if (activateLogging) Debug.Log("------ RemoveMatchingTilesWhenChanged OVER " + boardPieces.Count + " board pieces");

            // Adds the original piece so it can be tested against each candidate even though it is
            // not in the list.
            if (!piecesToCheck.Contains(originalPiece))
            {
                piecesToCheck.Add(originalPiece);
            }

            for (int i = 0; i < boardPieces.Count; i++)
            {
                DefaultTile t = boardPieces[i].Tile;

                matchedPieces = RemoveMatchingTiles(t, piecesToCheck);
                if (activateLogging) GM3Utils.LogBoardPieces("------ Removed matching tiles for tile = " + t.BoardPiece.name + " in RemoveMatchingTilesWhenChanged: ", matchedPieces);

                if (matchedPieces.Contains(originalPiece))
                {
                    result.Add(boardPieces[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// A run proceeds only when the game is not over, no stability check or tile action is
        /// pending, the board is unlocked, and there is no possible move.
        /// </summary>
        private bool IsBoardReadyToCheck()
        {
            var readyToCheck = !Logic.IsGameOver && !Logic.IsCheckingStableBoard &&
                !Logic.CheckAnyTilePendingAction() && !IsBoardReshuffling &&
                !HasPossibleMatches() && !Singleton<LockChecker>.Instance.IsLocked;

            return readyToCheck;
        }

        /// <summary>
        /// Delegates to the PossibleMatchesController found through the ControllerManager.
        /// </summary>
        private bool HasPossibleMatches()
        {
            bool hasPossibleMatches = Singleton<ControllerManager>.Instance
                    .GetController<PossibleMatchesController>()
                    .HasPossibleMatches();

            return hasPossibleMatches;
        }

        /// <summary>
        /// True when the current board already contains matches.
        /// </summary>
        private bool HasMatches()
        {
            bool hasMatches = Logic.MatchesFinder.FindMatches();
            return hasMatches;
        }

        /// <summary>
        /// True as soon as one colour's tile count reaches the finder's MinTiles.
        /// </summary>
        private bool CanHasPossibleMatches()
        {
            int minTiles = Logic.MatchesFinder.MinTiles;
            var isPossibe = false;
            foreach (int tileColorCount in Logic.CurrentBoardData.ProbabilisticBoardController.TileColorCount.Values)
            {
                if (tileColorCount >= minTiles)
                {
                    isPossibe = true;
                    break;
                }
            }

            return isPossibe;
        }

        private void LockBoardToReshuffle()
        {
            IsBoardReshuffling = true;
        }

        private void UnlockBoard()
        {
            IsBoardReshuffling = false;
        }

        /// <summary>
        /// Cleared each pass, so only the latest pass's tiles are tracked; pieces without a tile
        /// are skipped.
        /// </summary>
        private void RegisterTilesMoving(List<Match3BoardPiece> boardPieces)
        {
            potentialTilesMoving.Clear();

            for (int i = 0; i < boardPieces.Count; i++)
            {
                DefaultTile tile = boardPieces[i].Tile;

                if (tile == null)
                {
                    continue;
                }

                potentialTilesMoving.Add(tile);
            }
        }

        /// <summary>
        /// True if any registered tile's movement reports moving.
        /// </summary>
        private bool IsAnyTileMoving()
        {
            bool isMoving = false;

            for (int i = 0; i < potentialTilesMoving.Count; i++)
            {
                if (potentialTilesMoving[i].movement.IsMoving)
                {
                    isMoving = true;
                    break;
                }
            }

            return isMoving;
        }

        /// <summary>
        /// Default hook always reports false.
        /// </summary>
        protected virtual bool IsChangingTiles()
        {
            return false;
        }



        #region Register/Unregister
        private void RegisterStableBoard()
        {
            if (registeredStableBoard) return;

            Match3BoardGameLogic.OnStableBoard += HandleOnStableBoard;
            registeredStableBoard = true;
        }

        private void UnregisterStableBoard()
        {
            if (!registeredStableBoard) return;

            Match3BoardGameLogic.OnStableBoard -= HandleOnStableBoard;
            registeredStableBoard = false;
        }
        #endregion Register/Unregister

        /// <summary>
        /// Pausing stops pending runs and releases the lock; resuming starts nothing until the next
        /// CheckBoard.
        /// </summary>
        private void Pause(bool value)
        {
            paused = value;

            if (paused)
            {
                StopCheckBoardLogic();
            }
        }

        /// <summary>
        /// Runs the overridable action first, then raises OnBoardShuffleFailed.
        /// </summary>
        private void ReshuffleFailed()
        {
            ReshuffleFailedAction();

            if(OnBoardShuffleFailed != null)
            {
                OnBoardShuffleFailed();
            }
        }

        #region Handlers

        /// <summary>
        /// Deferred half of Start: subscribes to stable-board events once the logic exists, if
        /// reshuffling is enabled.
        /// </summary>
        private void HandleOnInitialized()
        {
            if (Logic.BoardReshuffleEnabled)
            {
                RegisterStableBoard();
            }
        }

        private void HandleOnStableBoard()
        {
            CheckBoard();
        }

        /// <summary>
        /// Follows the reshuffle setting after a board change: subscribes and resumes when enabled,
        /// unsubscribes and pauses when disabled.
        /// </summary>
        private void HandleOnChangeBoard(BoardData arg1, BoardData arg2)
        {
            if (Logic.BoardReshuffleEnabled)
            {
                RegisterStableBoard();
                Pause(false);
            }
            else
            {
                UnregisterStableBoard();
                Pause(true);
            }
        }

        /// <summary>
        /// Losing, winning and game over all pause the controller so no reshuffle runs over an
        /// ending level.
        /// </summary>
        private void HandleOnLosePending()
        {
            Pause(true);
        }

        private void HandleOnWinBoard(BoardData obj)
        {
            Pause(true);
        }

        private void HandleOnGameOver()
        {
            Pause(true);
        }
        #endregion Handlers
    }
}
