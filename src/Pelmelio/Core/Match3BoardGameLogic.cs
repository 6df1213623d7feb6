/*
 * Runs a match-3 level as a Singleton controller. It finds or loads the level's boards, plays them
 * one after another, turns player swaps and taps into match checks, and decides when the level is
 * won or lost. Each board change goes through ShowNextBoard, which stops the current board
 * (optional extra action, a wait for StabilityChecker, then view teardown) and starts the next
 * board, wiring its win and lose conditions to OnWinChecked and OnLoseChecked. A swap takes a
 * StabilityChecker lock and animates, then either commits the switch and raises match actions or
 * animates the tiles back. A win or loss is not settled at once: TryWinGame and TryLoseGame chain
 * handlers onto OnStableBoard and re-run CheckStableBoard, and the outcome is applied only when no
 * piece or tile reports a pending action and the canWinLoseChecked counter is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Input;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Sounds;
using UnityEngine;

namespace Pelmelio.Core
{
    /// <summary>
    /// Its own properties read board settings through Instance rather than this. Subclasses can
    /// override the board view coroutines, WaitForStopBoard, HasWinExtraActions and
    /// RaiseOnWinFinished to change how boards appear and how a win ends.
    /// </summary>
    public class Match3BoardGameLogic : Singleton<Match3BoardGameLogic>
    {
        /// <summary>
        /// Raised from InitComponent's callback once the first ShowNextBoardSequence has finished,
        /// right after isReady becomes true.
        /// </summary>
        public static event Action OnInitialized;
        /// <summary>
        /// Besides outside listeners, TryWinGame, TryLoseGame and the Register...OnTileActionEnd
        /// handlers add and remove themselves here. Invoking it from CheckStableBoard is therefore
        /// also what moves a pending win or loss forward.
        /// </summary>
        public static event Action OnStableBoard;
        public static event Action OnPostStableBoard;
        public static event Action<BoardData> OnWinBoard;
        /// <summary>
        /// Called with the previous board and the new one; for the first board the previous
        /// argument is null.
        /// </summary>
        public static event Action<BoardData, BoardData> OnChangeBoard;
        public static event Action<BoardData> OnFinishBoard;
        public static event Action<BoardData> OnStartBoard;
        public static event Action<BoardData> OnShowBoard;
        public static event Action OnDestroyLastFoundMatches;
        public static event Action<DefaultTile, DefaultTile> OnUserStartedTilesSwitch;
        public static event Action<DefaultTile, DefaultTile> OnUserTilesSwitchBad;
        public static event Action OnNotMatchesFound;
        /// <summary>
        /// Raised by the IsCheckingStableBoard setter, and only when the value actually changes.
        /// </summary>
        public static event Action<bool> OnStableBoardCheckingStatusChanged;
        public static event Action OnStartGame;
        public static event Action OnRestartGame;
        /// <summary>
        /// Pause raises this before it updates isPaused, so listeners still read the old isPaused
        /// value.
        /// </summary>
        public static event Action<bool> OnGamePaused;
        public static event Action OnLosePending;
        public static event Action OnLoseFinished;
        public static event Action OnWinPending;
        public static event Action OnWinFinished;
        public static event Action OnGameOver;
        /// <summary>
        /// TryStableBoardLose and StableBoardWin assign the current handler list of OnLoseFinished
        /// or OnWinFinished to this field. Delegates are immutable, so handlers subscribed to those
        /// events later are not included.
        /// </summary>
        public static event Action WinLoseRaiseEvent;

        /// <summary>
        /// Set by LoadLevel. TotalBoardCount, IsGlobalLoseCondition and GetLevelType read it
        /// without a null check, so they need LoadLevel to have found or created a level first.
        /// </summary>
        [NonSerialized] protected LevelData LevelData;
        [NonSerialized] protected Transform cachedTransform;
        public LevelLoader levelLoader;
        [NonSerialized] public BoardAnimations boardAnimations;
        public Transform boardVisualContainer;
        [NonSerialized] public AbstractMatchesFinder MatchesFinder;
        [NonSerialized] public MatchesUndoer MatchesUndoer;

        /// <summary>
        /// Guard that stops CheckStableBoard coroutines from overlapping; write it through
        /// IsCheckingStableBoard so listeners are notified.
        /// </summary>
        private bool isCheckingStableBoard;
        private bool isBoardStable;
        private bool isGameOver;
        private bool isLevelWon;
        [NonSerialized][HideInInspector] public bool isPaused = false;
        public WinExtraAction WinExtraActionToDo;
        public bool ApplyExtraActionWhenChangeBoard;
        public bool stopSpawnWhenChangeBoard;
        public bool stopSpawnWhenWinGame;
        /// <summary>
        /// StableBoardWin stops this coroutine if it is set.
        /// </summary>
        private Coroutine tryWinGameTimeOutCoroutine;
        /// <summary>
        /// Becomes true only in the callback InitComponent passes to ShowNextBoard, after the first
        /// board has started.
        /// </summary>
        private bool isReady;

        [NonSerialized] public List<Match3BoardPiece> tileSpawners = new List<Match3BoardPiece>(8);

        /// <summary>
        /// TryToMoveTile(DefaultTile, TileMoveDirection) casts the enum to an index into this
        /// array, so the order of these entries has to follow the order of the TileMoveDirection
        /// values.
        /// </summary>
        [NonSerialized] public BoardCoord[] tilesMoveDirections = new BoardCoord[]
        {
            new BoardCoord(0, -1),
            new BoardCoord(-1, 0),
            new BoardCoord(0, 1),
            new BoardCoord(1, 0)
        };
        

        public BoardData CurrentBoardData
        {
            get { return currentBoardData; }
            set { currentBoardData = value; }
        }
        /// <summary>
        /// One-based count of the board in play. currentBoardIndex starts at -1, so this is 0
        /// before any board is shown and 1 once index 0 is current.
        /// </summary>
        public int CurrentBoardCount
        {
            get {
                return currentBoardIndex + 1;
            }
        }
        public int TotalBoardCount {
            get {
                return LevelData.BoardDatas.Length;
            }
        }
        /// <summary>
        /// A level-wide GlobalLoseCondition takes precedence over the board's own LoseCondition, so
        /// with a global condition every board shares one object. Returns null while no level or
        /// board is loaded.
        /// </summary>
        public AbstractLoseCondition CurrentLoseCondition
        {
            get
            {
                if (LevelData == null || CurrentBoardData == null)
                    return null;
                
                AbstractLoseCondition loseCondition = null;
             
                if (LevelData.GlobalLoseCondition != null)
                    loseCondition = LevelData.GlobalLoseCondition;
                else
                    loseCondition = CurrentBoardData.LoseCondition;
                return loseCondition;
            }
        }
        public AbstractWinCondition CurrentWinCondition
        {
            get
            {
                if (LevelData == null || CurrentBoardData == null)
                    return null;
                
                return CurrentBoardData.WinCondition;
            }
        }
        /// <summary>
        /// InitCurrentBoard uses this so that the shared global condition is initialised only once.
        /// </summary>
        public bool IsGlobalLoseCondition
        {
            get { return LevelData.GlobalLoseCondition != null; }
        }
        /// <summary>
        /// The setter notifies only on a real change, so setting true twice in a row raises
        /// OnStableBoardCheckingStatusChanged once.
        /// </summary>
        public bool IsCheckingStableBoard {
            get {
                return this.isCheckingStableBoard;
            }
            set
            {
                var prevValue = isCheckingStableBoard;
                this.isCheckingStableBoard = value;
                if (prevValue != isCheckingStableBoard)
                    OnStableBoardCheckingStatusChanged?.Invoke(isCheckingStableBoard);
            }
        }

        /// <summary>
        /// Needs both CurrentBoardData and its ConfigLevel to be set. The two properties below fall
        /// back to false when ConfigLevel is null.
        /// </summary>
        public bool BoardPieceSideMovesEnabled
        {
            get
            {
                return Instance.CurrentBoardData.ConfigLevel.SideMoves;
            }
        }

        public bool BoardReshuffleEnabled
        {
            get
            {
                return Instance.CurrentBoardData.ConfigLevel!=null ? Instance.CurrentBoardData.ConfigLevel.Reshuffle : false;
            }
        }

        public bool FinalPartyEnabled
        {
            get
            {
                return Instance.CurrentBoardData.ConfigLevel != null ? Instance.CurrentBoardData.ConfigLevel.EnableFinalParty : false;
            }
        }

        /// <summary>
        /// Tile types that ShouldWaitForStableBoardBeforeFinish counts through the renderer's
        /// spawned-tile totals. RegisterLoseOnTileActionEnd skips these types when it checks
        /// whether the board still holds tiles.
        /// </summary>
        public List<TileType> tilesWhoCanHavePendingActions = new List<TileType>();

        public bool IsBoardStable
        {
            get { return isBoardStable; }
            set { isBoardStable = value; }
        }

        public bool IsLevelWon
        {
            get { return isLevelWon; }
            set { isLevelWon = value; }
        }

        /// <summary>
        /// Each assignment of true disables input and raises OnGameOver, even when the game was
        /// already over; assigning false re-enables input.
        /// </summary>
        public bool IsGameOver
        {
            get {
                return isGameOver;
            }
            set {
                isGameOver = value;
                if (isGameOver)
                {
                    Singleton<AbstractTileInput>.Instance.DisableInput();
                    OnGameOver?.Invoke();
                }
                else
                {
                    Singleton<AbstractTileInput>.Instance.EnableInput();
                }
            }
        }
        
        public bool IsReady {
            get {
                return isReady;
            }
        }

        /// <summary>
        /// Kept in step with selection by Match3BoardElement_OnAnyElementSelected; nothing else in
        /// this class adds to it or removes from it.
        /// </summary>
        [NonSerialized][HideInInspector] public List<Match3BoardElement> SelectedElements = new List<Match3BoardElement>();
        
        /// <summary>
        /// Seconds that WaitForStopBoard waits, after the board has become stable, before the old
        /// board is torn down.
        /// </summary>
        public float timeToChangeBoard = 5f;
        private BoardData currentBoardData;
        public bool stopSpawnWhenLoseGame=true;
        /// <summary>
        /// -1 means no board has been shown yet. GetNextBoardData increments it before indexing, so
        /// the first board read is index 0.
        /// </summary>
        private int currentBoardIndex = -1;
        /// <summary>
        /// Callers raise it with IncrementCanWinLoseGame while work should hold back a win or loss.
        /// Any positive value makes CheckAnyTilePendingAction report a pending action.
        /// </summary>
        private int canWinLoseChecked = 0;
        protected void Awake()
        {
            Init();
        }

        /// <summary>
        /// Controllers are loaded first so their instances exist before the lookups below.
        /// MatchesFinder.Board receives whatever CurrentBoardData holds at this point; boards
        /// themselves are chosen later by ShowNextBoard.
        /// </summary>
        protected virtual void Init()
        {
            LoadControllers();
			
            cachedTransform = transform;
            boardAnimations = gameObject.GetComponent<BoardAnimations>();
            
            SelectedElements = new List<Match3BoardElement>();
            // The scene is searched only when no finder is assigned yet, so a finder set
            // beforehand is kept.
            if (MatchesFinder == null)
            {
                MatchesFinder = GameObject.FindObjectOfType<AbstractMatchesFinder>();
                if (MatchesFinder != null)
                {
                    MatchesFinder.Board = CurrentBoardData;
                }
            }

            if (ControllerManager.IsInstanceValid)
                ControllerManager.Instance.GetController<PossibleMatchesController>().Initialize(true);
            
            if (MatchesUndoer == null)
            {
                MatchesUndoer = GameObject.FindObjectOfType<MatchesUndoer>();
                // With no MatchesUndoer in the scene, one is added to this GameObject so later
                // code always has an instance to use.
                if (MatchesUndoer == null)
                {
                    Debug.LogError("Not found matches undoer. Created");
                    MatchesUndoer = gameObject.AddComponent<MatchesUndoer>();
                }
            }
            
            canWinLoseChecked = 0;
            // This is a static event, and it holds a reference to this instance until OnDestroy
            // removes the handler.
            Match3BoardElement.OnAnyElementSelected += Match3BoardElement_OnAnyElementSelected;
        }

        /// <summary>
        /// The static events keep handler targets alive, so every handler this class adds is
        /// removed here. StopCurrentBoard also detaches the current board's win and lose
        /// conditions.
        /// </summary>
        protected override void OnDestroy()
        {
            DefaultTile.OnTileMovingStopped -= OnTileMovingChanged;
            Match3BoardElement.OnAnyElementSelected -= Match3BoardElement_OnAnyElementSelected;
            StopCurrentBoard ();
            OnStableBoard -= RegisterLoseOnTileActionEnd;
            OnStableBoard -= RegisterWinOnTileActionEnd;
            OnStableBoard -= TryLoseGame;
            OnStableBoard -= TryWinGame;
            StopAllCoroutines();   
            Destroying();
        }

        protected virtual void LoadControllers()
        {
            // Force preload of controllers manager to ensure Awake methods used in controlles are not executed before
            // [Controller]_SetInstance
            ControllerManager.Preload ();
            // Controllers are loaded only if the preload produced a valid manager instance.
            if (ControllerManager.IsInstanceValid) {
                ControllerManager.Instance.LoadControllers ();
            }
            LevelManager.Preload();
            LockChecker.Preload ();
            SoundEventDispatcher.Preload();
            StabilityChecker.Preload ();            
        }

        protected virtual void Destroying()
        {
            
        }

        /// <summary>
        /// Deactivates every board, then starts the first one through ShowNextBoard. When a board
        /// exists, isReady and OnInitialized come only after the sequence has yielded at least one
        /// frame.
        /// </summary>
        protected void InitComponent()
        {
            // Init logic
            LevelData.InitComponent();

            // Hide previous boards
            for (int i = 0; i < LevelData.BoardDatas.Length; i++)
            {
                LevelData.BoardDatas[i].gameObject.SetActive(false);
            }
            ShowNextBoard(() =>
            {
                isReady = true;
                OnInitialized?.Invoke();
            });
        }

        /// <summary>
        /// When deactivating, conditions are paused, and spawners are also stopped if
        /// stopSpawnWhenChangeBoard is set. When activating, applyToSpawners is false, so spawners
        /// are not re-enabled here; StartGame's own SetBoardEnabledState(true) re-enables them.
        /// </summary>
        private void SetGameActivation(bool active)
        {
            if (CurrentBoardData != null)
            {
                SetBoardEnabledState(active, !active && stopSpawnWhenChangeBoard);
            }
            
            if (active)
            {
                Singleton<AbstractTileInput>.Instance.EnableInput();
            }
            else
            {
                Singleton<AbstractTileInput>.Instance.DisableInput();
            }
        }

        /// <summary>
        /// Acts on the matches from the finder's latest search and raises OnDestroyLastFoundMatches
        /// only when there were matches to destroy.
        /// </summary>
        protected void DestroyLastFoundMatches(bool avoidSpecials=false)
        {
            bool matchesFound = MatchesFinder.MatchesFound();

            if (matchesFound)
            {
                MatchesFinder.DestroyAllMatches(avoidSpecials);
                OnDestroyLastFoundMatches?.Invoke();
            }
        }

        /// <summary>
        /// Makes OnTileMovingChanged ignore tile stops while a check is running; those stops are
        /// dropped, not queued.
        /// </summary>
        protected bool isCheckingMatchesAfterMovement = false;
        protected List<DefaultTile> tempCheckingTiles = new List<DefaultTile>();
        /// <summary>
        /// Waits 0.2 seconds and then scans the stopped tile's column from row 0 up to min(NumRows,
        /// BottomRow+1). For example, NumRows 9 and BottomRow 6 scan rows 0 to 6. The tile must not
        /// be null, because it is dereferenced after the loop.
        /// </summary>
        protected virtual IEnumerator CheckMatchesCoroutine(DefaultTile tile)
        {
            isCheckingMatchesAfterMovement = true;
            yield return new WaitForSeconds(0.2f);
            bool res = false;
            int numRows = Mathf.Min(CurrentBoardData.NumRows, CurrentBoardData.BottomRow+1);
            
            tempCheckingTiles.Clear();
            for (int i = 0; i < numRows; i++) {
                // Tiles are collected only when the stopped tile itself cannot be matched;
                // otherwise tempCheckingTiles stays empty for the search below.
                if (tile!=null && tile.BoardPiece!=null && !tile.CanBeMatched)
                {
                    var boardPieceOn = CurrentBoardData[i, tile.BoardPiece.BoardPosition.col];
                    if (boardPieceOn != null && boardPieceOn.Tile != null && boardPieceOn.Tile != tile && boardPieceOn.Tile.IsMoving)
                    {
                        // Another tile in the same column is still moving, so the scan stops and
                        // no match check is made until the column has settled.
                        res = true;
                        i = numRows;
                        break;
                    }
                    else if (boardPieceOn != null && boardPieceOn.Tile != null)
                    {
                        tempCheckingTiles.Add(boardPieceOn.Tile);
                    }
                }
            }

            // Matches are destroyed only if the source tile has stopped, no other tile in its
            // column was moving, and the collected tiles produced at least one match.
            if (!tile.IsMoving && !res && MatchesFinder.FindMatchesFromTiles(tempCheckingTiles, true).Count > 0)
                DestroyLastFoundMatches();

            isCheckingMatchesAfterMovement = false;
        }

        public void IncrementCanWinLoseGame() {
            ++canWinLoseChecked;
        }
        
        /// <summary>
        /// The counter is clamped at zero, so extra decrements cannot drive it negative. Example:
        /// after two increments, the second decrement reaches zero and, if the board is stable,
        /// re-runs the stable check so a waiting win or loss can proceed.
        /// </summary>
        public void DecrementCanWinLoseGame() {
            --canWinLoseChecked;
            if (canWinLoseChecked <= 0) {
                canWinLoseChecked = 0;
                if (StabilityChecker.IsInstanceValid && StabilityChecker.Instance.IsStable ()) {
                    TryCheckStableBoard ();
                }
            }
        }

        /// <summary>
        /// Does not clear the list itself; entries leave it only when the elements report
        /// deselection through OnAnyElementSelected.
        /// </summary>
        public void DeselectAllElements ()
        {
            if (SelectedElements != null && SelectedElements.Count > 0) {
                for (int i = 0; i < SelectedElements.Count; i++) {
                    var element = SelectedElements [i];
                    element.Select (false, true);
                }
            }
        }

        /// <summary>
        /// Looks for a level in this order: a LevelData among the children; BoardData children
        /// wrapped in a new LevelData; the levelLoader prefab's LevelData; the prefab's BoardData
        /// wrapped in a new LevelData. A level found in the scene is used as it is. One built or
        /// loaded here is moved under boardVisualContainer and hidden before InitComponent runs.
        /// </summary>
        public void LoadLevel ()
        {
            LevelData = cachedTransform.GetComponentInChildren<LevelData>();
            if (LevelData == null) {
                var boardDatas = cachedTransform.GetComponentsInChildren<BoardData>();
                if (boardDatas != null && boardDatas.Length > 0) {
                    LevelData = CreateLevelData(new List<BoardData>(boardDatas));
                } else {
                    Debug.Log("[Match3BoardGameLogic] Trying to load level ");
                    var levelPrefabLoaded = levelLoader.LoadLevel();
                    if (levelPrefabLoaded != null) {
                        LevelData = levelPrefabLoaded.GetComponent<LevelData>();
                        if (LevelData == null) {
                            var boardData = levelPrefabLoaded.GetComponent<BoardData>();
                            LevelData = CreateLevelData(boardData);
                        }
                        if (LevelData == null) {
                            Debug.LogError("[Match3BoardGameLogic] Failed to load level");
                            return;
                        }
                        // Random generation is turned off only for levels that come from the
                        // loader prefab.
                        LevelData.SetAutoGenerateRandom(false);
                    } else {
                        Debug.LogError("[Match3BoardGameLogic] Failed to load level");
                    }
                }
                // Setting transform.parent keeps the world position, so the local position is read
                // first and applied again after reparenting.
                var position = LevelData.transform.localPosition;
                LevelData.transform.parent = boardVisualContainer;
                LevelData.transform.localPosition = position;
                LevelData.transform.localScale = Vector3.one;
                ShowHideBoard (false);
                
            } else {
                Debug.Log("[Match3BoardGameLogic] Level already found in the scene! Loading that one: " + LevelData.name);
            }

            if (LevelData == null) {
                Debug.LogError("[Match3BoardGameLogic] Failed to load level");
                return;
            }
            InitComponent();
        }

        /// <summary>
        /// isEnabled true means resume. Only spawners are toggled, not the win or lose conditions.
        /// A resume re-runs the stable check so matches or results that were held back during the
        /// pause go through.
        /// </summary>
        public void SetPauseResumeGame(bool isEnabled)
        {
            isPaused = !isEnabled;
            CurrentBoardData.ApplyActionToAll(boardPiece =>
            {
                var spawner = boardPiece.GetComponent<TileSpawnerBehaviour>();
                if (spawner != null)
                    spawner.enabled = isEnabled;
            }, true);
            if (isEnabled)
            {
                TryCheckStableBoard();
            }
        }

        /// <summary>
        /// Pauses or resumes the lose and win conditions and, by default, the spawners. A missing
        /// lose condition is logged but does not stop the rest. CurrentBoardData must be set.
        /// </summary>
        public void SetBoardEnabledState(bool isEnabled, bool applyToSpawners=true)
        {
            if (CurrentLoseCondition!=null)
                CurrentLoseCondition.Pause(!isEnabled);
            else
            {
                Debug.LogError("[MatchBoardGameLogic] Not configured lose condition");
            }
            
            if (CurrentBoardData.WinCondition!=null)
                CurrentBoardData.WinCondition.Pause(!isEnabled);
            if (applyToSpawners)
            {
                CurrentBoardData.ApplyActionToAll(boardPiece =>
                {
                    var spawner = boardPiece.GetComponent<TileSpawnerBehaviour>();
                    if (spawner != null)
                        spawner.enabled = isEnabled;
                }, true);    
            }
        }

        /// <summary>
        /// IsGameOver = false re-enables input before the lock reset and activation. The final
        /// stable check handles matches already on the board when play begins.
        /// </summary>
        public virtual void StartGame()
        {
            IsGameOver = false;
            StabilityChecker.Instance.ResetLock();
            SetGameActivation(true);
            SetBoardEnabledState(true);
            OnStartGame?.Invoke();
            TryCheckStableBoard();
        }

        /// <summary>
        /// OnShowBoard is raised before the board's GameObject is activated. Every tile with a view
        /// plays its show or hide animation.
        /// </summary>
        public virtual void ShowHideBoard (bool show)
        {
            LevelData.gameObject.SetActive (show);
            if (CurrentBoardData != null) {
                if (show && OnShowBoard != null) {
                    OnShowBoard.Invoke (CurrentBoardData);
                }
                CurrentBoardData.gameObject.SetActive (show);
                CurrentBoardData.ApplyActionToAll (piece => {
                    if (piece.Tile != null && piece.Tile.view != null) {
                        if (show) {
                            piece.Tile.view.PlayShowAnimation ();
                        } else {
                            piece.Tile.view.PlayHideAnimation ();
                        }
                    }
                }, true);
            }
        }

        /// <summary>
        /// Unlike StartGame, this neither calls SetGameActivation nor runs a stable check; input
        /// comes back only through the IsGameOver setter.
        /// </summary>
        public virtual void Restart()
        {
            Debug.Log("[Match3BoardGameLogic] StartGame called...");
            IsGameOver = false;
            StabilityChecker.Instance.ResetLock();
            SetBoardEnabledState(true);
            OnRestartGame?.Invoke();
        }

        public string GetLevelType()
        {
            return LevelData.GetLevelType();
        }
        
        public string GetLevelIndexByGroup(int level)
        {
            return level.ToString();
        }
        
        /// <summary>
        /// The lose condition is paused or resumed only while the game is not over. The win
        /// condition and spawners are left as they are.
        /// </summary>
        public void Pause(bool _pause)
        {
            if (OnGamePaused != null)
                OnGamePaused(_pause);

            if (!IsGameOver) {
                CurrentLoseCondition.Pause(_pause);
            }

            this.isPaused = _pause;
        }

        /// <summary>
        /// Only the amount that fits the condition kind is passed on. Example: with a
        /// TimeLoseCondition, UpdateConditions(5, 30) passes 30, and any other condition type
        /// passes 0.
        /// </summary>
        public void UpdateConditions(int extraMoves, int extraTime = 0)
        {
            var isMoveCondition = CurrentLoseCondition is MoveLoseCondition;
            var isTimeCondition = CurrentLoseCondition is TimeLoseCondition;
            var extra = 0;
            if (isMoveCondition)
                extra = extraMoves;
            else if (isTimeCondition)
                extra = extraTime;
            CurrentLoseCondition.UpdateCondition(extra);
        }
        
        /// <summary>
        /// The Contains checks keep SelectedElements free of duplicates and ignore deselection of
        /// elements that are not in the list.
        /// </summary>
        void Match3BoardElement_OnAnyElementSelected (Match3BoardElement element, bool selected)
        {
            if (selected && SelectedElements != null && !SelectedElements.Contains (element)) {
                SelectedElements.Add (element);
            } else if (!selected && SelectedElements != null && SelectedElements.Contains (element)) {
                SelectedElements.Remove (element);
            }
        }

        /// <summary>
        /// Creates a new root object named "Level"; LoadLevel then moves it under
        /// boardVisualContainer.
        /// </summary>
        private LevelData CreateLevelData()
        {
            GameObject newLevelGO = new GameObject("Level");
            return newLevelGO.AddComponent<LevelData>();
        }

        /// <summary>
        /// Returns null for a null board so that LoadLevel's null check reports the failure.
        /// </summary>
        private LevelData CreateLevelData(BoardData boardData)
        {
            if (boardData == null) return null;
            LevelData createdLevelData = CreateLevelData();
            createdLevelData.AddBoardData(boardData);
            return createdLevelData;
        }

        /// <summary>
        /// A null or empty list gives null instead of an empty level.
        /// </summary>
        private LevelData CreateLevelData(List<BoardData> boardDatas)
        {
            if (boardDatas == null || boardDatas.Count == 0) return null;
            LevelData createdLevelData = CreateLevelData();
            for (int i = 0; i < boardDatas.Count; i++) {
                createdLevelData.AddBoardData(boardDatas [i]);
            }
            return createdLevelData;
        }

        public void ShowNextBoard(Action OnFinish=null)
        {
            StartCoroutine(ShowNextBoardSequence(OnFinish));
        }

        /// <summary>
        /// Input and conditions stay off for the whole transition. The old board is fully stopped
        /// before the index moves on, and they come back on only after the new board has started.
        /// </summary>
        private IEnumerator ShowNextBoardSequence(Action OnFinish=null)
        {
            SetGameActivation(false);

            BoardData lastBoardData = null;

            // If previous board is present stop it
            if (CurrentBoardData != null)
            {
                yield return StartCoroutine(StopCurrentBoardSequence());
            }
            
            // Get board data setted to CurrentBoardData
            lastBoardData = CurrentBoardData;
            // Once the last board is passed this yields null, and CurrentBoardData is then left
            // null.
            CurrentBoardData = GetNextBoardData();
            OnChangeBoard?.Invoke(lastBoardData, CurrentBoardData);
           
            // If new board is not null start it
            if (CurrentBoardData != null)
            {
                yield return StartCoroutine(StartCurrentBoardSequence());
            }

            SetGameActivation(true);
            
            OnFinish?.Invoke();
            
            yield return null;
        }

        /// <summary>
        /// The extra action runs while the board is still present. Condition handlers are then
        /// detached so the outgoing board cannot report further wins or losses, and the view is
        /// torn down after stability plus timeToChangeBoard. HasNextBoard still sees the index of
        /// the outgoing board here.
        /// </summary>
        private IEnumerator StopCurrentBoardSequence()
        {
            // If it is needed execute win extra action
            if (HasWinExtraActions() && ApplyExtraActionWhenChangeBoard)
            {
                yield return StartCoroutine(ExecuteWinExtraActionSequence());
            }
            
            // Stop current board
            StopCurrentBoard();
            
            // Wait for stable board before stop it
            yield return StartCoroutine(WaitForStopBoard());
            
            if (!HasNextBoard())
            {
                yield return StartCoroutine(StopLastBoardView(CurrentBoardData));
            }
            else
            {
                yield return StartCoroutine(StopBoardView(CurrentBoardData));
            }

            OnFinishBoard?.Invoke(CurrentBoardData);
        }

        /// <summary>
        /// InitCurrentBoard runs before the view coroutine, so conditions are wired and paused
        /// before the board appears.
        /// </summary>
        private IEnumerator StartCurrentBoardSequence()
        {
            // Init board
            InitCurrentBoard();

            if (IsFirstBoard())
            {
                yield return StartCoroutine(StartFirstBoardView(CurrentBoardData));
            }
            else
            {
                yield return StartCoroutine(StartBoardView(CurrentBoardData));
            }
            
            OnStartBoard?.Invoke(CurrentBoardData);
        }

        /// <summary>
        /// Turns the callback-based extra action into a coroutine wait by checking a local flag
        /// every frame; the sequence waits until the action calls back.
        /// </summary>
        private IEnumerator ExecuteWinExtraActionSequence()
        {
            bool executingExtraAction = true;
            ExecuteExtraActionToDo(WinExtraActionToDo,()=>
            {
                executingExtraAction = false;
            });
            while(executingExtraAction) yield return null;

            yield return null;
        }
        
        /// <summary>
        /// Waits for StabilityChecker to report stable, then waits another timeToChangeBoard
        /// seconds.
        /// </summary>
        protected virtual IEnumerator WaitForStopBoard()
        {
            while (!StabilityChecker.Instance.IsStable())
            {
                yield return null;
            }
            
            yield return new WaitForSeconds(timeToChangeBoard);
            
            yield return null;
        }
        
        /// <summary>
        /// Boards that have a successor are destroyed. StopLastBoardView only deactivates the final
        /// board, so it still exists after the level.
        /// </summary>
        protected virtual IEnumerator StopBoardView(BoardData boardData)
        {
            Destroy(boardData.gameObject);

            yield return null;
        }

        protected virtual IEnumerator StopLastBoardView(BoardData boardData)
        {
            boardData.gameObject.SetActive(false);

            yield return null;
        }

        protected virtual IEnumerator StartBoardView(BoardData boardData)
        {
            boardData.gameObject.SetActive(true);

            yield return null;
        }

        /// <summary>
        /// Unlike StartBoardView, this does not activate the board. ShowHideBoard(true) activates
        /// the current board.
        /// </summary>
        protected virtual IEnumerator StartFirstBoardView(BoardData boardData)
        {
            yield return null;
        }

        /// <summary>
        /// Because the global lose condition is the same object for every board, this flag limits
        /// its InitComponent call to the first board.
        /// </summary>
        private bool initializedGlobalLoseCondition;

        private void InitCurrentBoard()
        {
            if (CurrentBoardData == null)
                return;
            
            CurrentBoardData.InitComponent();

            // Subscribed once however many boards start; OnDestroy removes it.
            DefaultTile.OnTileMovingStopped -= OnTileMovingChanged;
            DefaultTile.OnTileMovingStopped += OnTileMovingChanged;
            // The condition is activated but left paused until SetGameActivation or StartGame
            // resumes it. StopCurrentBoard removes this handler before the next board adds it
            // again, so a shared global condition keeps a single subscription.
            if (CurrentLoseCondition != null)
            {
                CurrentLoseCondition.gameObject.SetActive(true);
                CurrentLoseCondition.Pause(true);
                CurrentLoseCondition.OnLoseChecked += OnLoseChecked;
                if (IsGlobalLoseCondition && !initializedGlobalLoseCondition)
                {
                    CurrentLoseCondition.InitComponent();
                    initializedGlobalLoseCondition = true;
                }
            }
            if (CurrentBoardData.WinCondition != null)
            {
                CurrentBoardData.WinCondition.gameObject.SetActive(true);
                CurrentBoardData.WinCondition.Pause(true);
                CurrentBoardData.WinCondition.OnWinChecked += OnWinChecked;
            }

            // Set extra action if needed
            if (ApplyExtraActionWhenChangeBoard) 
            {
                // WinExtraActionToDo is replaced per board only when
                // ApplyExtraActionWhenChangeBoard is set; otherwise the value already in the field
                // stays.
                WinExtraActionToDo = CurrentBoardData.WinExtraAction;
            }
        }

        /// <summary>
        /// Only detaches the OnLoseChecked and OnWinChecked handlers; it neither pauses nor
        /// deactivates the conditions.
        /// </summary>
        private void StopCurrentBoard()
        {
            if (CurrentBoardData == null)
                return;
            
            if (CurrentLoseCondition != null)
            {
                CurrentLoseCondition.OnLoseChecked -= OnLoseChecked;
            }
            
            if (CurrentBoardData.WinCondition != null)
            {
                CurrentBoardData.WinCondition.OnWinChecked -= OnWinChecked;
            }
        }

        private BoardData GetNextBoardData()
        {
            if (!HasNextBoard())
            {
                return null;
            }

            currentBoardIndex++;
            return LevelData.BoardDatas[currentBoardIndex];
        }

        /// <summary>
        /// Example: with 3 boards, index 1 gives true (1 &lt; 2) and index 2 gives false. While the
        /// index is -1, any non-empty level gives true.
        /// </summary>
        public bool HasNextBoard()
        {
            return LevelData != null && LevelData.BoardDatas.Length > 0 && currentBoardIndex < LevelData.BoardDatas.Length - 1;
        }

        /// <summary>
        /// A reference comparison with the first entry of BoardDatas.
        /// </summary>
        private bool IsFirstBoard()
        {
            return LevelData != null && LevelData.BoardDatas.Length > 0 && CurrentBoardData == LevelData.BoardDatas[0];
        }

        /// <summary>
        /// Each matched tile's direction counters are reset before the match actions are raised.
        /// One move is charged however many matches were found; with no match nothing is charged
        /// and false is returned.
        /// </summary>
        public bool TryToTapTile(DefaultTile srcTile)
        {
            bool result = false;

            if (srcTile != null)
            {
                var matches = MatchesFinder.FindMatchesFromTile(srcTile);
                
                if (matches != null && matches.Count > 0)
                {
                    matches.ForEach(matchData =>
                    {
                        if (matchData.tiles != null && matchData.tiles.Count > 0)
                        {
                            foreach (var tile in matchData.tiles) {
                                tile.ResetMatchCountDirections();
                            }
                        }
                        matchData.rule.RaiseMatchActions(matchData.tiles, false, true);
                    });

                    CurrentLoseCondition.NewMove();
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Both sides must be idle: not locked, switching, combining, moving, destroying or owned.
        /// The tile must be able to enter the target, and then either the target is empty and the
        /// tile may enter empty pieces, or the target tile can move back into the source piece.
        /// </summary>
        public bool CanMoveTile(DefaultTile tile, Match3BoardPiece targetBoardPiece)
        {

            if (tile.BoardPiece == targetBoardPiece || tile.IsLocked || tile.IsTileSwitching 
                || tile.IsMoving || tile.BoardPiece.owner!=null || tile.IsTileCombining || tile.IsDestroying || tile.owner!=null)
                return false;

            if (targetBoardPiece.IsEmpty || targetBoardPiece.IsLocked || targetBoardPiece.owner!=null ||
                (targetBoardPiece.Tile != null &&
                 (targetBoardPiece.Tile.IsDestroying || targetBoardPiece.Tile.IsLocked ||
                  targetBoardPiece.Tile.IsTileSwitching || targetBoardPiece.Tile.IsTileCombining ||
                  targetBoardPiece.Tile.IsMoving || targetBoardPiece.Tile.owner!=null)))
                return false;

            return tile.CanMoveAt(targetBoardPiece) &&
                   (((targetBoardPiece.Tile == null) && tile.canBeMovedToEmptyTileBoardPiece) ||
                    (targetBoardPiece.Tile != null) && (targetBoardPiece.Tile.CanMoveAt(tile.BoardPiece)));
        }

        public bool TryToMoveTile(DefaultTile srcTile, DefaultTile dstTile)
        {
            return TryToMoveTile(srcTile.BoardPiece, dstTile.BoardPiece);
        }

        public bool TryToMoveTile(DefaultTile srcTile, Match3BoardPiece dstBoardPiece)
        {
            return TryToMoveTile(srcTile.BoardPiece, dstBoardPiece);
        }

        /// <summary>
        /// Returns true once the swap animation has started, not when a match is found. Tiles with
        /// disabled colliders cannot take part. A rejected move clears the current selection.
        /// </summary>
        public bool TryToMoveTile(Match3BoardPiece srcBoardPiece, Match3BoardPiece dstBoardPiece)
        {
            DefaultTile srcTile = srcBoardPiece.Tile;
            if (dstBoardPiece == null)
                return false;
            DefaultTile dstTile = dstBoardPiece.Tile;
            if (srcTile == null && dstTile == null)
                return false;

            if (srcTile == null || !srcTile.cachedCollider.enabled)
                return false;

            if (dstTile != null) {
                if (srcTile == dstTile || !dstTile.cachedCollider.enabled)
                    return false;
            }

            bool canMove = CanMoveTile (srcTile, dstBoardPiece);
            if (canMove) {
                OnUserStartedTilesSwitch?.Invoke(srcTile, dstTile);

                srcTile.IsTileSwitching = true;
                srcTile.movedByInput = true;
                // tileMovedByUser is set only on the source tile, which marks the tile the player
                // moved; the destination tile gets false.
                srcTile.tileMovedByUser = true;
                if (dstTile != null) {
                    dstTile.IsTileSwitching = true;
                    dstTile.movedByInput = true;
                    dstTile.tileMovedByUser = false;
                }
                // Reset atomic action callback
                StabilityChecker.Instance.IncreaseLock(this);
                
                // The lock taken above is released at the end of OnTilesSwitchAnimFinished, or in
                // its early return for moves the user did not fire.
                if (srcTile is ComboTileBase && dstTile is ComboTileBase) {
                    boardAnimations.CombineTiles (srcBoardPiece, dstBoardPiece, true, OnTilesSwitchAnimFinished);
                } else {
                    boardAnimations.SwitchTiles (srcBoardPiece, dstBoardPiece, true, OnTilesSwitchAnimFinished);
                }

                return true;
            } else {
                DeselectAllElements ();
            }
            return false;
        }

        /// <summary>
        /// NumRows-1 and NumColumns-1 are passed as limits to keep the target on the board. If
        /// clamping leaves the target on the tile's own piece, CanMoveTile rejects it because
        /// tile.BoardPiece equals the target.
        /// </summary>
        public bool TryToMoveTile(DefaultTile tile, TileMoveDirection moveDirection)
        {
            if (tile == null || !tile.cachedCollider.enabled || tile.BoardPiece == null)
                return false;
            
            BoardCoord dstBoardPos = tile.BoardPiece.BoardPosition;
            dstBoardPos.OffsetByAndClamp (tilesMoveDirections [(int)moveDirection], 
                CurrentBoardData.NumRows-1, CurrentBoardData.NumColumns-1);
            return TryToMoveTile(tile, CurrentBoardData[dstBoardPos]);
        }

        /// <summary>
        /// Runs after the forward swap animation. It either confirms the swap or animates it back,
        /// and in both cases releases the lock taken in TryToMoveTile at its end.
        /// </summary>
        protected void OnTilesSwitchAnimFinished(BoardAnimations sender, Match3BoardPiece srcBoardPiece, Match3BoardPiece dstBoardPiece, bool userFired)
        {
            // Animations not fired by the user only release the lock that was taken for them.
            if (!userFired)
            {
                // Reset atomic action callback
                StabilityChecker.Instance.DecreaseLock(this);                
                return;
            }
                

            DefaultTile srcTile = srcBoardPiece.Tile;
            DefaultTile dstTile = dstBoardPiece.Tile;

            // The board data is switched only when neither piece holds a tile being destroyed; a
            // piece with no tile counts as valid.
            bool srcPieceIsStilFallbackPiece = srcBoardPiece != null && ( srcTile==null ||
                                               (!srcTile.IsDestroying && srcBoardPiece.Tile == srcTile));
            bool dstPieceIsStillFallbackPiece = dstBoardPiece != null && (dstTile==null ||
                                                (!dstTile.IsDestroying && dstBoardPiece.Tile == dstTile));
            if (srcPieceIsStilFallbackPiece && dstPieceIsStillFallbackPiece)
            {
                if (srcTile != null) 
                    srcTile.IsTileSwitching = false;
                if (dstTile != null)
                    dstTile.IsTileSwitching = false;
                CurrentBoardData.SwitchTiles(srcBoardPiece, dstBoardPiece);   
            }

            // Check for tile combination
            bool bothAreCombos = srcTile != null && dstTile != null &&
                               srcTile is ComboTileBase && dstTile is ComboTileBase;
            
            // The source combo counts only if it is destroyed on switch and can be matched with
            // the destination tile. The destination combo counts if it is destroyed on switch and
            // is not limited to being the input source. Either one lets the swap succeed without a
            // regular match.
            bool srcComboCanBeDestroyedOnSwitch = srcTile!=null && srcTile is ComboTileBase && (srcTile as ComboTileBase).destroyOnSwitch && (srcTile as ComboTileBase).CanBeMatchedWith(dstTile);
            bool dstComboCanBeDestroyedOnSwitch = dstTile != null && dstTile is ComboTileBase &&
                                                (dstTile as ComboTileBase).destroyOnSwitch && !(dstTile as ComboTileBase).destroyOnlyBeingSourceOfInput;
            
            bool swapComboLogic = srcComboCanBeDestroyedOnSwitch || dstComboCanBeDestroyedOnSwitch;
            // Look for matches with swithed tiles
            var matches = MatchesFinder.FindMatchesFromTiles(new List<DefaultTile>()
            {
                srcTile, dstTile
            }, bothAreCombos);
            bool tileSwithResult = matches.Count > 0;
            
            // If no match found and not can do combo logic
            if (!tileSwithResult && !swapComboLogic) {
                // Bad move confirmed
                if (OnUserTilesSwitchBad != null)
                    OnUserTilesSwitchBad(srcTile, dstTile);

                // Update switch directions
                if (srcTile != null) {
                    // Marking both tiles as moving and switching makes CanMoveTile reject them
                    // during the swap back. Lock trace: +1 in TryToMoveTile, +1 here, -1 at the
                    // end of this method, -1 in the swap-back callback, which returns to the
                    // starting count once the tiles are back.
                    srcTile.IsTileSwitching = true;
                    srcTile.IsMoving = true;
                }
                if (dstTile != null) {
                    dstTile.IsTileSwitching = true;
                    dstTile.IsMoving = true;
                }
                
                // Reset atomic action callback
                StabilityChecker.Instance.IncreaseLock(this);

                // Return tiles to fallback positions
                boardAnimations.SwitchTiles(srcBoardPiece, dstBoardPiece, false, (sd, srcBP, dstBP, isUserFired) => {
                    DefaultTile srcT =
                        srcBP.Tile;
                    DefaultTile dstT = dstBP.Tile;

                    // Switching the board data a second time puts both tiles back in the pieces
                    // they started from.
                    CurrentBoardData.SwitchTiles(srcBP, dstBP);
                    if (srcT != null) {
                        srcT.IsTileSwitching = false;
                        srcT.IsMoving = false;
                    }
                    if (dstT != null) {
                        dstT.IsTileSwitching = false;
                        dstT.IsMoving = false;
                    }
                    
                    // Reset atomic action callback
                    StabilityChecker.Instance.DecreaseLock(this);
                });
                
                // Raise event switch back
                if (srcTile != null)
                    srcTile.RaiseEventSwitchBackOnFail(dstTile);
                if (dstTile != null)
                    dstTile.RaiseEventSwitchBackOnFail(srcTile);
            } else {
                // Switch successfull
                if (srcTile != null) {
                    srcTile.IsTileSwitching = false;
                    srcTile.IsMoving = false;
                }
                if (dstTile != null) {
                    dstTile.IsTileSwitching = false;
                    dstTile.IsMoving = false;
                }

                // The matches found for the switched tiles raise their actions, as a tap's do.
                if (tileSwithResult)
                    matches.ForEach(matchData => matchData.rule.RaiseMatchActions(matchData.tiles, false, true));

                // Raise tile switch callbacks
                if (srcTile != null)
                    srcTile.RaiseEventSwitchSuccess(dstTile);
                if (dstTile != null)
                    dstTile.RaiseEventSwitchSuccess(srcTile);

                if (srcTile != null) {
                    srcTile.movedByInput = false;
                    srcTile.tileMovedByUser = false;
                }
                if (dstTile != null) {
                    dstTile.movedByInput = false;
                    dstTile.tileMovedByUser = false;
                }
                
                // One move is charged per successful swap, after the match actions and switch
                // events have been raised.
                CurrentLoseCondition.NewMove();
            }
            
            // Reset atomic action callback
            StabilityChecker.Instance.DecreaseLock(this);
        }

        /// <summary>
        /// Tile stops that arrive while a check is still running are ignored; see
        /// isCheckingMatchesAfterMovement.
        /// </summary>
        protected virtual void OnTileMovingChanged(DefaultTile tile)
        {
			if (!isCheckingMatchesAfterMovement)
				StartCoroutine (CheckMatchesCoroutine (tile));
		}

        /// <summary>
        /// Coroutines cannot start on an inactive GameObject, so isActiveAndEnabled is checked
        /// first; IsCheckingStableBoard stops a second check from overlapping.
        /// </summary>
        public void TryCheckStableBoard()
        {
            if (!IsCheckingStableBoard && isActiveAndEnabled && Match3BoardGameLogic.IsInstanceValid)
            {
                StartCoroutine (CheckStableBoard ());
            }
        }

        /// <summary>
        /// Everything before the final yield runs synchronously inside StartCoroutine. Stability is
        /// read three times because destroying matches and the OnStableBoard handlers can change
        /// it. Matches are searched for and destroyed only when the board is stable at the first
        /// read.
        /// </summary>
        protected IEnumerator CheckStableBoard()
        {
            IsCheckingStableBoard = true;

            bool isStable = StabilityChecker.Instance.IsStable ();

            // Try find last matches
            if (isStable)
            {
                StabilityChecker.Instance.ResetLock ();

                if (MatchesFinder != null && MatchesFinder.FindMatches())
                    DestroyLastFoundMatches();
            }

            // The flag is cleared before OnStableBoard is raised, so handlers such as TryWinGame
            // can start a new check at once. That nested check runs before this one resumes.
            IsCheckingStableBoard = false;
            
            isStable = StabilityChecker.Instance.IsStable ();
            // If board is stable raise event
            if (isStable)
            {
                OnStableBoard?.Invoke ();
                OnPostStableBoard?.Invoke();
            }
            
            // If board is stable and no matches are found raise event
            isStable = StabilityChecker.Instance.IsStable ();
            if (isStable && MatchesFinder != null && !MatchesFinder.FindMatches ())
            {
                OnNotMatchesFound?.Invoke ();
            }
            
            yield return null;
        }

        /// <summary>
        /// Lose reports that arrive after the game is over are ignored.
        /// </summary>
        public void OnLoseChecked()
        {
            if (!isGameOver)
            {
                OnLosePending?.Invoke();
                TryLoseGame();    
            }
        }
        
        /// <summary>
        /// Does not decide the loss itself; it arms RegisterLoseOnTileActionEnd for the next stable
        /// board and starts that check straight away. It first removes itself, so a re-armed retry
        /// runs once.
        /// </summary>
        public void TryLoseGame()
        {
            Debug.Log("[Match3BoardGameLogic] TryLoseGame");
			OnStableBoard -= TryLoseGame;
            IsBoardStable = false;
            OnStableBoard += RegisterLoseOnTileActionEnd;
            TryCheckStableBoard ();
        }

        /// <summary>
        /// OnWinBoard is raised for every board that is cleared; only clearing the last board leads
        /// to ManageWinGame.
        /// </summary>
        public void OnWinChecked()
        {
            OnWinBoard?.Invoke(CurrentBoardData);

            if (HasNextBoard())
            {
                ShowNextBoard();
            }
            else
            {
                // No more boards, win level
                ManageWinGame();
            }
        }

        /// <summary>
        /// Detaching and pausing the lose condition keeps it, for example a running timer, from
        /// reporting a loss while the win waits for a stable board.
        /// </summary>
        private void ManageWinGame()
        {
            StopCurrentBoard();
            
            if (!isGameOver)
            {
                CurrentLoseCondition.Pause(true);
                OnWinPending?.Invoke();
                TryWinGame();    
            }
        }
        
        /// <summary>
        /// Also removes RegisterLoseOnTileActionEnd, so a pending loss check cannot settle the game
        /// before the win does.
        /// </summary>
        public void TryWinGame()
        {
            Debug.Log("[Match3BoardGameLogic] TryWinGame");
			OnStableBoard -= TryWinGame;
            IsBoardStable = false;
            OnStableBoard += RegisterWinOnTileActionEnd;
            OnStableBoard -= RegisterLoseOnTileActionEnd;
            TryCheckStableBoard ();
        }

        /// <summary>
        /// Example: if a listed type has 2 spawned tiles according to the board renderer, this
        /// returns true; types missing from the dictionary or with a count of 0 do not count.
        /// </summary>
        public bool ShouldWaitForStableBoardBeforeFinish () {
            bool shouldWait = false;

            foreach (var tileType in tilesWhoCanHavePendingActions) {
                if (Instance.CurrentBoardData.BoardRenderer.numSpawnedTiles.ContainsKey(tileType) && Instance.CurrentBoardData.BoardRenderer.numSpawnedTiles[tileType] > 0) {
                    shouldWait = true;
                    break;
                }
            }

            return shouldWait;
        }

        /// <summary>
        /// IsGameOver = true disables input and raises OnGameOver before OnLoseFinished. Conditions
        /// are paused afterwards, and spawners stop only when stopSpawnWhenLoseGame is set.
        /// </summary>
        protected void TryStableBoardLose() {
            Debug.Log("[Match3BoardGameLogic] TryStableBoardLose");
			OnStableBoard -= TryStableBoardLose;
            IsGameOver = true;
            WinLoseRaiseEvent = OnLoseFinished;
            Debug.Log("[Match3BoardGameLogic] We actually lost");
            OnLoseFinished?.Invoke ();
            SetBoardEnabledState(false,stopSpawnWhenLoseGame);
        }

        /// <summary>
        /// With an extra action, IsLevelWon and OnWinFinished wait until the action ends.
        /// SetBoardEnabledState runs right away, without waiting for the action.
        /// </summary>
        protected void StableBoardWin()
        {
            if(tryWinGameTimeOutCoroutine!=null)
            {
                StopCoroutine(tryWinGameTimeOutCoroutine);
            }
            Debug.Log("[Match3BoardGameLogic] StableBoardWin");
			OnStableBoard -= StableBoardWin;
			OnStableBoard -= RegisterLoseOnTileActionEnd;
            IsGameOver = true;
            CurrentLoseCondition.DoWin();
            WinLoseRaiseEvent = OnWinFinished;
            Debug.Log("[Match3BoardGameLogic] We actually win");
            if (HasWinExtraActions())
            {
                ExecuteExtraActionToDo(WinExtraActionToDo, RaiseOnWinFinished);

            }
            else
            {
                RaiseOnWinFinished();
            }
            SetBoardEnabledState(false,stopSpawnWhenWinGame);
        }

        /// <summary>
        /// A one-shot handler that removes itself. While actions are pending it re-arms
        /// TryLoseGame, which re-adds this handler. Otherwise it declares a loss only if some
        /// tile's type is not in tilesWhoCanHavePendingActions; a board with only such tiles, or
        /// with none, gets no loss and nothing is re-armed.
        /// </summary>
        protected void RegisterLoseOnTileActionEnd ()
        {
            Debug.Log("[Match3BoardGameLogic] RegisterLoseOnTileActionEnd");
            OnStableBoard -= RegisterLoseOnTileActionEnd;
            OnStableBoard -= TryLoseGame;
            OnStableBoard -= TryWinGame;
            if (CheckAnyTilePendingAction()) {
                IsBoardStable = false;
                OnStableBoard += TryLoseGame;
            } else {
                // A game that is already over, for example through a win, is not turned into a
                // loss.
                if (IsGameOver)
                    return;
                bool hasAnyTile = false;
                CurrentBoardData.ApplyActionToAll(boardpiece =>
                {
                    if (boardpiece!=null && boardpiece.Tile != null && 
                        !tilesWhoCanHavePendingActions.Contains(boardpiece.Tile.TileType))
                        hasAnyTile = true;
                }, true);
                
                if (hasAnyTile)
                    TryStableBoardLose();
            }
        }
        
        /// <summary>
        /// Uses the same retry loop as the lose path, through TryWinGame, but wins without checking
        /// what tiles remain.
        /// </summary>
        protected void RegisterWinOnTileActionEnd()
        {
            Debug.Log("[Match3BoardGameLogic] RegisterWinOnTileActionEnd");
            OnStableBoard -= RegisterWinOnTileActionEnd;
			OnStableBoard -= RegisterLoseOnTileActionEnd;
            OnStableBoard -= TryLoseGame;
            OnStableBoard -= TryWinGame;
            if (CheckAnyTilePendingAction()) {
                IsBoardStable = false;
                OnStableBoard += TryWinGame;
            } else {
                StableBoardWin();
            }
        }

        /// <summary>
        /// The callback returns false at the first board piece or tile with a pending action, which
        /// ends the walk early. Example: no pending actions but canWinLoseChecked equal to 1 still
        /// returns true.
        /// </summary>
        public bool CheckAnyTilePendingAction()
        {
            bool boardHasPendingAction = false;
            
            CurrentBoardData.ApplyCancellableActionToAll (boardPiece => {
                // Check current board piece
                if (boardPiece.HasPendingAction()) {
                    boardHasPendingAction = true;
                    return false;
                }
                
                // Check current tile
                if (boardPiece.Tile != null) {
                    DefaultTile tile = boardPiece.Tile;
                    if (tile.HasPendingAction ()) {
                        boardHasPendingAction = true;
                        return false;
                    }
                }
                return true;
            }, true);

            return boardHasPendingAction || canWinLoseChecked > 0;
        }

        /// <summary>
        /// Runs a copy made with Instantiate. The copy is destroyed when its actions finish, before
        /// OnFinish runs; a null action calls OnFinish immediately.
        /// </summary>
        private void ExecuteExtraActionToDo(WinExtraAction extraActionToDo, Action OnFinish=null)
        {
            if (extraActionToDo == null)
            {
                OnFinish?.Invoke();
                return;
            }
            
            WinExtraAction extraActionInstance = Instantiate(extraActionToDo);
            extraActionInstance.StartActions((extraAction)=>
                {
                    Destroy(extraActionInstance.gameObject);
                    OnFinish?.Invoke();
                });
        }
        
        protected virtual bool HasWinExtraActions()
        {
            return WinExtraActionToDo != null;
        }
        
        /// <summary>
        /// IsLevelWon is set before the event, so OnWinFinished listeners already see the level as
        /// won.
        /// </summary>
        protected virtual void RaiseOnWinFinished()
        {
            IsLevelWon = true;
            OnWinFinished?.Invoke();
        }

        public static bool EnableDebugMessagesStatic = false;
    }
}
