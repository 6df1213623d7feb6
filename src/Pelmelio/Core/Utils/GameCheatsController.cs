using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Input;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Types;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Pelmelio.Core.Data.Condition;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Pelmelio.Core.Utils
{
    /// <summary>
    /// Cheats controller
    /// </summary>
    public class GameCheatsController : AbstractController
    {
        #region Consts

        private const int INDEX_TILES_PREFABS = 0; //With prefab index when the player want to select tiles
        private const int INDEX_TILES_TYPE = 1; //With tile types index when the player want to select tiles        

        #endregion

        #region Inspector Variables

        /// <summary>
        /// Panel width relative to the Screen size
        /// </summary>
        [Range(0, 1)]
        public float globalPanelWidthRatio = 0.24f;

        /// <summary>
        /// Initial space relative to the Screen height
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float initialSpaceHeighRatio = 0.05f;

        /// <summary>
        /// Space between headers and buttons relative to the Screen height
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float headerButtonsSpaceHeighRatio = 0.05f;

        /// <summary>
        /// Ratio of the button heigh relative to the Screen height
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float buttonsHeighRatio = 0.05f;

        /// <summary>
        /// Ratio of the button width relative to the Screen width
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float buttonsWidthRatio = 0.05f;

        /// <summary>
        /// Ratio of the padding between sections relative to the Screen height
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float paddingHeighRatio = 0.01f;      

        /// <summary>
        /// Selection color
        /// </summary>
        public Color selectionColor = Color.green;

        /// <summary>
        /// Color for the win text
        /// </summary>
        public Color winColor = Color.green;

        /// <summary>
        /// Color for the lose text
        /// </summary>
        public Color loseColor = Color.red;

        /// <summary>
        /// Color for the stable board text
        /// </summary>
        public Color stableBoardColor = Color.green;

        /// <summary>
        /// Color for the unstable board text
        /// </summary>
        public Color unstableBoardColor = Color.red;

        #endregion

        #region Inspector properties

        /// <summary>
        /// Sets whether should be updated every frame any window configuration variables to scale it proportionally
        /// </summary>
        [Header("Window configuration")]
        public bool updateWindowConfigurationInRunTime;

        /// <summary>
        /// Ratio of the lock icon in board piece relative to the cell size        
        /// </summary>
        public float boardPieceIconRatio = 0.5f;

        /// <summary>
        /// Icon used for board pieces with lock property
        /// </summary>
        public Texture2D lockIconTexture;

        /// <summary>
        /// Icon used for board pieces without lock property
        /// </summary>
        public Texture2D unlockIconTexture;

        /// <summary>
        /// Icon used from owners
        /// </summary>
        public Texture2D ownerIconTexture;

        /// <summary>
        /// Sets whether the board cells are drawn as visible buttons
        /// </summary>
        [Header("Other")]
        public bool showCells;

        /// <summary>
        /// Max time scale
        /// </summary>
        public float maxTimeScale = 10;

        /// <summary>
        /// Min time scale
        /// </summary>
        public float minTimeScale = 0;

        #endregion

        #region Member Variables

        /// <summary>
        /// Panel width
        /// </summary>
        private float panelWidth = Screen.width * 0.2f;

        /// <summary>
        /// Initial space
        /// </summary>
        private float initialSpace = Screen.height * 0.05f;

        /// <summary>
        /// Space between headers and buttons
        /// </summary>
        private float headerButtonsSpace = Screen.height * 0.05f;

        /// <summary>
        /// Buttons heigh
        /// </summary>
        private float buttonHeight = Screen.height * 0.05f;

        /// <summary>
        /// Buttons width
        /// </summary>
        private float buttonWidth = Screen.width * 0.05f;

        /// <summary>
        /// Padding between sections
        /// </summary>
        private float padding = Screen.height * 0.01f;

        /// <summary>
        /// List of all board elements (match 3) that are available in Editor
        /// </summary>
        private List<DefaultTile> tiles;

        /// <summary>
        /// List of all power ups that are available in Editor based on pu available and pu elements
        /// </summary>
        private List<BasicPowerUp> powerUps;

        /// <summary>
        /// List of all power ups that are available in Editor based on new pu manager
        /// </summary>
        private List<AbstractPowerUp> newPowerUps;

        /// <summary>
        /// List of all tile types that are available in Editor
        /// </summary>
        private List<TileType> tileTypes;

        /// <summary>
        /// List of all tile colors by type that are available in Editor
        /// </summary>
        private Dictionary<TileType, List<TileColorType>> tileColorsByTypes;

        /// <summary>
        /// List of tile colors for the current selected tile type
        /// </summary>
        private List<TileColorType> currentTileColors;

        /// <summary>
        /// List of tile allowed colors (instead of none) for the current selected tile type
        /// </summary>
        private List<TileColorType> currentPossibleTileColors;

        /// <summary>
        /// Board win condition
        /// </summary>
        private AbstractWinCondition winCondition;

        /// <summary>
        /// Board lose condition
        /// </summary>
        private AbstractLoseCondition loseCondition;

        /// <summary>
        /// Sets whether the tiles panel is visible
        /// </summary>
        private bool visibleCheats = false;

        /// <summary>
        /// Sets whether the power ups panel is visible
        /// </summary>
        private bool visiblePowerUps = false;

        /// <summary>
        /// Sets whether the new power ups panel is visible
        /// </summary>
        private bool visibleNewPowerUps = false;

        /// <summary>
        /// Sets whether the debug panel is visible
        /// </summary>
        private bool visibleDebugTools = false;

        /// <summary>
        /// Selected tile from the prefab list
        /// </summary>
        private DefaultTile selectedTile;

        /// <summary>
        /// Selected power up from the prefab list
        /// </summary>
        private BasicPowerUp selectedPowerUp;

        /// <summary>
        /// Selected power up from the prefab list based on new pu manager
        /// </summary>
        private AbstractPowerUp newSelectedPowerUp;

        /// <summary>
        /// Selected tile type
        /// </summary>
        private TileType selectedType = TileType.Count;

        /// <summary>
        /// Selected tile color
        /// </summary>
        private TileColorType selectedColor;

        /// <summary>
        /// Scroll global position
        /// </summary>
        private Vector2 scrollGlobalPosition;

        /// <summary>
        /// Options provided for selecting a specific tile
        /// </summary>
        private string[] tileOptions = new string[] { "By Prefabs", "By Types" };

        /// <summary>
        /// Chosen index for the tile prefab selection method
        /// </summary>
        private int tileOptionsIndex = 0;

        /// <summary>
        /// Current win condition description status
        /// </summary>
        private string winCondStateString = string.Empty;

        /// <summary>
        /// Current lose condition description status
        /// </summary>
        private string loseCondStateString = string.Empty;

        /// <summary>
        /// Game status, used to show win and lose status
        /// </summary>
        private GameStatus gameStatus = GameStatus.NONE;      

        /// <summary>
        /// Cache for spawner activation
        /// </summary>
        private bool currentSpawnerActivation;

        /// <summary>
        /// Current score
        /// </summary>
        protected float currentScore = 0;

        /// <summary>
        /// Current board count
        /// </summary>
        private int currentBoardCount;

        /// <summary>
        /// Total boards count
        /// </summary>
        private int totalBoardsCount;        

        /// <summary>
        /// Game camera
        /// </summary>
        private Camera catchingCamera;

        /// <summary>
        /// Sets whether the board pieces status drawing is active
        /// </summary>
        private bool visibleBoardPiecesStatus;

        /// <summary>
        /// Sets whether the tiles status drawing is active
        /// </summary>
        private bool visibleTilesStatus;

        /// <summary>
        /// Sets whether the board piece and tiles info is visible
        /// </summary>
        private bool visibleBoardElementsInfo = false;

        /// <summary>
        /// Sets whether the spawners are visible
        /// </summary>
        private bool visibleSpawnersInfo = false;

        /// <summary>
        /// Sets whether the health of the board pieces are visible
        /// </summary>
        private bool visibleHealthInBoardPieces = false;

        /// <summary>
        /// Sets whether the tiles ids are visible
        /// </summary>
        private bool visibleTilesIds = false;

        /// <summary>
        /// Sets whether the stability checker debug info is active
        /// </summary>
        private bool visibleStabilityCheckerInfo = false;

        /// <summary>
        /// Sets whether the board elements selection in draw action is active
        /// </summary>
        private bool activateSelectionForBoardElementsInfo = true;

        /// <summary>
        /// Sets whether the board pieces may be representated and selected in the unity hierarchy
        /// </summary>
        private bool goToBoardElementsInUnityHierarchy = false;

        /// <summary>
        /// Sets whether the next tile to spawn will change or it will be common tile
        /// </summary>
        private bool setNextTileToSpawn = false;
        
        /// <summary>
        /// Board piece cell screen size
        /// </summary>
        private float boardPieceCellScreenSize;

        /// <summary>
        /// Board piece cell gui style
        /// </summary>
        private GUIStyle boardPieceCellStyle;

        /// <summary>
        /// Board piece gui styling
        /// </summary>
        private GUIStyle boardElementIconStyle;

        /// <summary>
        /// Uses the board piece cell size to calculate the board element icon size
        /// </summary>
        private float boardElementIconSize;

        /// <summary>
        /// Board Element icon position
        /// </summary>
        private float boardPieceIconLocalPos;

        /// <summary>
        /// Selected board piece to draw
        /// </summary>
        private Match3BoardPiece selectedBoardPieceToDraw;

        /// <summary>
        /// Selected tile
        /// </summary>
        private DefaultTile selectedTileToDraw;

        /// <summary>
        /// Force activation 
        /// </summary>
        private bool forceActivation;

        /// <summary>
        /// Texture by tile dictionary, for optimization
        /// </summary>
        private Dictionary<DefaultTile, Texture> textureByTileDictionary = new Dictionary<DefaultTile, Texture>();

        /// <summary>
        /// Sets whether the general panel is shown or hidden
        /// </summary>
        private bool showGeneralPanel = true;

        /// <summary>
        /// Original time scale
        /// </summary>
        private float originalTimeScale = 1;

        /// <summary>
        /// Event system
        /// </summary>
        private EventSystem eventSystem;

        #endregion

        #region Public properties

        /// <summary>
        /// Force activation
        /// </summary>
        public bool ForceActivation
        {
            set
            {
                forceActivation = value;
            }
        }

        /// <summary>
        /// Event system
        /// </summary>
        private EventSystem EventSystem
        {
            get
            {
                if(eventSystem == null)
                {
                    eventSystem = EventSystem.current;
                }
                return eventSystem;
            }
        }

        #endregion

        #region Unity API

        /// <summary>
        /// Use this for initialization
        /// </summary>
        void Start()
        {
            // Without ForceActivation set before Start runs, CheckActivation removes this
            // component and nothing below runs, so no event subscriptions are made.
            if (!CheckActivation())
            {
                return;
            }

            ConfigureWindow();

            currentScore = 0;
            // Keep the time scale from before any slider change so OnDestroy can put it back.
            originalTimeScale = Time.timeScale;

            //Subscribe to status conditions
            Match3BoardGameLogic.OnWinFinished += HandleOnWinFinished;
            Match3BoardGameLogic.OnLoseFinished += HandleOnLoseFinished;
            Match3BoardGameLogic.OnRestartGame += HandleOnResetGame;

            Match3BoardGameLogic.OnStartBoard += HandleOnStartBoard;
            Score.OnScoreAdded += Score_OnScoreAdded;            
            //Subscribe to new moves
            AbstractWinCondition.OnConditionUpdated += HandleOnWinConditionUpdated;
            
            //Configure board data
            if (catchingCamera == null)
            {
                // Needs an object tagged "GameCamera" with a Camera; every cell and tile overlay
                // projects world bounds through this camera.
                catchingCamera = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<Camera>();
            }
            // If no board is loaded yet, the board data is set up later by HandleOnStartBoard.
            if (Match3BoardGameLogic.IsInstanceValid && Match3BoardGameLogic.Instance.CurrentBoardData != null)
            {
                ConfigureBoardData();
            }
        }

        /// <summary>
        /// Called on destroy
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Turn game input back on and restore the time scale, because the tile-placing mode
            // and the time slider may have changed both.
            GameInputActivation(true);            

            Time.timeScale = originalTimeScale;

            //Unsubscribe from status conditions
            Match3BoardGameLogic.OnWinFinished -= HandleOnWinFinished;
            Match3BoardGameLogic.OnLoseFinished -= HandleOnLoseFinished;
            Match3BoardGameLogic.OnRestartGame -= HandleOnResetGame;            

            Score.OnScoreAdded -= Score_OnScoreAdded;
            //Unsubscribe from status conditions
            AbstractWinCondition.OnConditionUpdated -= HandleOnWinConditionUpdated;

            Match3BoardGameLogic.OnStartBoard -= HandleOnStartBoard;

            // The lose condition is swapped on each board start, so only the last one still holds
            // this handler.
            if(loseCondition != null)
            {
                loseCondition.OnNewMove -= HandleOnLoseConditionUpdated;
            }            
        }
        #endregion

        #region GUI Drawer

        /// <summary>
        /// On gui method
        /// </summary>
        public void OnGUI()
        {
            // DrawWindowConfig sets this flag only on frames where the size slider moved, so the
            // sizes are recomputed only after a change.
            if(updateWindowConfigurationInRunTime)
            {
                ConfigureWindow();
            }

            GUILayout.Space(initialSpace);

            // The Cheats toggle only hides the panel. The cell overlays below are drawn on their
            // own flags, so they stay on the board while the panel is folded.
            showGeneralPanel = GUILayout.Toggle(showGeneralPanel, "Cheats");
            if(showGeneralPanel)
            {
                DrawGeneralPanel();
            }            

            // While the tile cheats are open, every cell becomes a button that places the selected
            // tile. Game input is off during that time (see SpawnerActivation).
            if (currentSpawnerActivation)
            {
                DrawBoardPiecesSelection();
            }

            if(visibleBoardPiecesStatus)
            {
                DrawBoardPiecesStatus();
            }

            if(visibleTilesStatus)
            {
                DrawDrawTilesStatus();
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Called when score is added
        /// </summary>
        /// <param name="score"></param>
        private void Score_OnScoreAdded(BoardElementComponent scoreComponent, float score)
        {
            currentScore += score;
        }        

        /// <summary>
        /// Called when board has started
        /// </summary>
        /// <param name="newBoard"></param>
        private void HandleOnStartBoard(BoardData newBoard)
        {
            ConfigureBoardData();
        }

        /// <summary>
        /// Called when lose condition has update
        /// </summary>
        private void HandleOnLoseFinished()
        {
            // Only the first outcome is kept. A later lose after a win does not overwrite it until
            // HandleOnResetGame sets NONE again.
            if (gameStatus == GameStatus.NONE)
            {
                gameStatus = GameStatus.LOSE;
            }
        }

        /// <summary>
        /// Called when win condition has update
        /// </summary>
        private void HandleOnWinFinished()
        {
            // Same first-outcome rule as the lose handler.
            if (gameStatus == GameStatus.NONE)
            {
                gameStatus = GameStatus.WIN;
            }
        }

        /// <summary>
        /// Called when game is restarted
        /// </summary>
        private void HandleOnResetGame()
        {
            gameStatus = GameStatus.NONE;
        }

        /// <summary>
        /// Called when win condition has update
        /// </summary>
        /// <param name="obj"></param>
        private void HandleOnWinConditionUpdated(AbstractWinCondition obj)
        {
            UpdateWinCondStatus();
        }      

        /// <summary>
        /// Called when lose condition has update
        /// </summary>
        private void HandleOnLoseConditionUpdated()
        {
            UpdateLoseCondStatus();
        }

        #endregion

        #region Member Methods

        /// <summary>
        /// Checks cheats have been enabled, destroying this component otherwise
        /// </summary>
        /// <returns></returns>
        private bool CheckActivation()
        {
            if(forceActivation)
            {
                return true;
            }
            // Nothing here sets activation to true, so ForceActivation is the only way to keep the
            // component.
            bool activation = false;

            if (!activation)
            {
                Destroy(this);
            }

            return activation;
        }

        /// <summary>
        /// Configures the window sizes and the aspects of the GUIStyles and the Panel of DropDownLists
        /// </summary>
        private void ConfigureWindow()
        {
            // All sizes are fractions of the current screen. For example, with a 1080 px high
            // screen and a ratio of 0.05, buttons are 54 px high.
            initialSpace = Screen.height * initialSpaceHeighRatio;
            panelWidth = Screen.width * globalPanelWidthRatio;
            headerButtonsSpace = Screen.height * headerButtonsSpaceHeighRatio;
            buttonHeight = Screen.height * buttonsHeighRatio;
            buttonWidth = Screen.width * buttonsWidthRatio;
            padding = Screen.height * paddingHeighRatio;
        }

        /// <summary>
        /// Configure board data
        /// </summary>
        private void ConfigureBoardData()
        {
            // Unhook from the previous board's lose condition before replacing it, so a board
            // change never leaves two handlers or a stale one.
            if (loseCondition != null)
            {
                loseCondition.OnNewMove -= HandleOnLoseConditionUpdated;
            }

            ConfigureBoardElementsDatabase();
            ConfigurePowerUpsDatabase();
            ConfigureNewPowerUpsDatabase();

            winCondition = Match3BoardGameLogic.Instance.CurrentBoardData.WinCondition;
            UpdateWinCondStatus();

            loseCondition = Match3BoardGameLogic.Instance.CurrentLoseCondition;
            UpdateLoseCondStatus();

            if(loseCondition != null)
            {
                loseCondition.OnNewMove += HandleOnLoseConditionUpdated;
            }            

            currentBoardCount = Match3BoardGameLogic.Instance.CurrentBoardCount;
            totalBoardsCount = Match3BoardGameLogic.Instance.TotalBoardCount;
            
            ConfigureBoardPiecesDrawing();
        }

        /// <summary>
        /// Initializes board element lists
        /// </summary>
        private void ConfigureBoardElementsDatabase()
        {
            Transform[] tilePrefabs = Match3BoardGameLogic.Instance.CurrentBoardData.TileSet.prefabs;
            // With an empty tile set, the tile lists keep their previous values and may still be
            // null. The tile cheat panels iterate them.
            if(tilePrefabs == null || tilePrefabs.Length == 0)
            {
                Debug.Log("[GameCheatsController] Empty tile set");
                return;
            }

            tiles = new List<DefaultTile>();
            tileTypes = new List<TileType>();
            tileColorsByTypes = new Dictionary<TileType, List<TileColorType>>();

            foreach (var tilePrefab in tilePrefabs)
            {
                DefaultTile tile = tilePrefab.GetComponent<DefaultTile>();
                if (tile == null)
                {
                    continue;
                }

                tiles.Add(tile);

                // Each type and each color per type is listed once, however many prefabs share it.
                if (!tileTypes.Contains(tile.TileType))
                {
                    tileTypes.Add(tile.TileType);
                }

                if (!tileColorsByTypes.ContainsKey(tile.TileType))
                {
                    List<TileColorType> tileSubTypesForAType = new List<TileColorType>();
                    tileColorsByTypes.Add(tile.TileType, tileSubTypesForAType);
                }

                var colorsForType = tileColorsByTypes[tile.TileType];

                if (!colorsForType.Contains(tile.TileColor))
                {
                    colorsForType.Add(tile.TileColor);
                }
            }            

            // TileType.Count stands for "no type selected", and SpawnTile will not place anything
            // until a real type is chosen.
            SelectTileType(TileType.Count);
        }

        /// <summary>
        /// Configure the powerup database
        /// </summary>
        private void ConfigurePowerUpsDatabase()
        {
            if(Match3BoardGameLogic.Instance.CurrentBoardData.PowerUpSet == null || Match3BoardGameLogic.Instance.CurrentBoardData.PowerUpProvider == null || 
               Match3BoardGameLogic.Instance.CurrentBoardData.PowerUpProvider.PowerUpsAvailables == null)
            {
                return;
            }

            Transform[] powerUpPrefabs = Match3BoardGameLogic.Instance.CurrentBoardData.PowerUpSet.prefabs;
            powerUps = new List<BasicPowerUp>();

            foreach (var powerUpPrefab in powerUpPrefabs)
            {
                BasicPowerUp powerUp = powerUpPrefab.GetComponent<BasicPowerUp>();
                // Only power-ups that are both in the set and offered by the provider for this
                // board are listed.
                if (powerUp == null || !Match3BoardGameLogic.Instance.CurrentBoardData.PowerUpProvider.PowerUpsAvailables.Contains(powerUp))
                {
                    continue;
                }

                powerUps.Add(powerUp);
            }
        }

        /// <summary>
        /// Configure the new power up database
        /// </summary>
        private void ConfigureNewPowerUpsDatabase()
        {
            if (ControllerManager.IsInstanceValid && ControllerManager.Instance.GetController<PowerUpsController>() != null)
            {
                PowerUpsController puController = ControllerManager.Instance.GetController<PowerUpsController>();                                

                newPowerUps = new List<AbstractPowerUp>();

                // This list is rebuilt on every board start and stays empty when the controller
                // has no set.
                if(puController.PowerUpsSet != null && puController.PowerUpsSet.prefabs.Length > 0)
                {
                    foreach(Transform powerUpPrefab in puController.PowerUpsSet.prefabs)
                    {
                        AbstractPowerUp newPowerUp = powerUpPrefab.GetComponent<AbstractPowerUp>();
                        if(newPowerUp != null)
                        {
                            newPowerUps.Add(newPowerUp);
                        }
                    }
                }
            }
        }

        private void ConfigureBoardPiecesDrawing()
        {
            if(Match3BoardGameLogic.Instance == null || Match3BoardGameLogic.Instance.CurrentBoardData == null)
            {
                return;
            }

            // The cell at [0,0] is measured once and its size is used for every cell, which
            // assumes all board pieces are the same size.
            Match3BoardPiece boardPiece = Match3BoardGameLogic.Instance.CurrentBoardData[0, 0];
            Vector3 boardMin;
            Vector3 boardMax;
            GetBoardPieceBounds(boardPiece, out boardMin, out boardMax);
            
            // This point is the top-left corner of the cell in world space (min x, max y); the
            // next one is the top-right corner.
            Vector3 cellMinWorldPos = new Vector3(boardMin.x, boardMax.y, 0);
            Vector3 cellMinScreenPos = catchingCamera.WorldToScreenPoint(cellMinWorldPos);

            Vector3 cellMaxWorldPos = new Vector3(boardMax.x, boardMax.y, 0);
            Vector3 cellMaxScreenPos = catchingCamera.WorldToScreenPoint(cellMaxWorldPos);

            // The cell width in pixels is the screen distance across the top edge. For example, if
            // the corners land at x=100 and x=180, the size is 80. With boardPieceIconRatio 0.5
            // the icon is 40, and the icon offset is 80-40=40, which puts icons in the lower or
            // right half of the cell.
            boardPieceCellScreenSize = Vector3.Distance(cellMaxScreenPos, cellMinScreenPos);
            boardElementIconSize = boardPieceCellScreenSize * boardPieceIconRatio;
            boardPieceIconLocalPos = boardPieceCellScreenSize - boardElementIconSize;

            boardPieceCellStyle = new GUIStyle();
            boardPieceCellStyle.alignment = TextAnchor.UpperCenter;            

            boardElementIconStyle = new GUIStyle();                        

            // Icons not set in the inspector fall back to named gizmos, fetched once per board
            // configuration.
            if(lockIconTexture == null)
            {
                lockIconTexture = DataController.GetGizmo("Lock");
            }
            if (unlockIconTexture == null)
            {
                unlockIconTexture = DataController.GetGizmo("Unlock");
            }
            if (ownerIconTexture == null)
            {
                ownerIconTexture = DataController.GetGizmo("Owner");
            }

        }

        /// <summary>
        /// Obtain board piece Bounds, min and max
        /// </summary>
        /// <param name="boardPiece"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        private void GetBoardPieceBounds(Match3BoardPiece boardPiece, out Vector3 min, out Vector3 max)
        {
            BoxCollider boardPieceCollider = boardPiece.GetComponent<BoxCollider>();
            // Both corners come from the collider's world bounds, so the piece's scale is
            // included. If the max corner is exactly zero, it is rebuilt from the min corner and
            // the world bounds size.
            min = boardPieceCollider.bounds.min;
            max = boardPieceCollider.bounds.max;
            if(max == Vector3.zero)
            {
                max = min + boardPieceCollider.bounds.size;
            }            
        }

        #region Draw Cheats

        /// <summary>
        /// Draws the general panel
        /// </summary>
        private void DrawGeneralPanel()
        {
            // The whole panel is a single scroll view of fixed width, so long sections scroll
            // instead of pushing past the screen.
            scrollGlobalPosition = GUILayout.BeginScrollView(scrollGlobalPosition, GUILayout.Width(panelWidth));
            GUILayout.BeginVertical(GUI.skin.box);

            DrawWindowConfig();

            DrawMainInfo();

            DrawCheats();

            DrawPowerUps();

            DrawNewPowerUps();

            DrawDebugTools();

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Draws the window configuration
        /// </summary>
        private void DrawWindowConfig()
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("Size", GUILayout.Width(30));
                // A changed value turns runtime reconfiguration on for the next OnGUI pass. An
                // unchanged value turns it off, which overrides whatever the inspector flag held.
                float tmpGlobalPanelWidthRatio = GUILayout.HorizontalSlider(globalPanelWidthRatio, 0.1f, 1.0f);
                if (tmpGlobalPanelWidthRatio != globalPanelWidthRatio)
                {
                    globalPanelWidthRatio = tmpGlobalPanelWidthRatio;
                    updateWindowConfigurationInRunTime = true;
                }
                else
                {
                    updateWindowConfigurationInRunTime = false;
                }
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws the main info
        /// </summary>
        private void DrawMainInfo()
        {
            GUILayout.BeginHorizontal();
            {
                // Black is only a fallback value. With status NONE, DrawWithColor does not apply
                // any color.
                Color gameStatusColor = Color.black;
                if (gameStatus == GameStatus.WIN)
                {
                    gameStatusColor = winColor;
                }
                else if (gameStatus == GameStatus.LOSE)
                {
                    gameStatusColor = loseColor;
                }
                DrawWithColor(gameStatus != GameStatus.NONE, gameStatusColor, () =>
                {
                    GUILayout.Box("Win/Lose Status: " + gameStatus);
                });
                // Queried every GUI pass, so the stable flag follows the board live.
                bool stableBoard = StabilityChecker.Instance.IsStable();
                DrawWithColor(stableBoard, stableBoardColor, unstableBoardColor, () =>
                {
                    GUILayout.Box("Stable Board: " + stableBoard);
                });
            }
            // The score is accumulated from Score.OnScoreAdded since Start and is not reset on
            // restart or board change.
            GUILayout.Box("Score: " + currentScore);
            GUILayout.EndHorizontal();
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.BeginHorizontal();
            GUILayout.Box("Board: " + currentBoardCount + "/" + totalBoardsCount);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Box("Win Condition: " + winCondStateString);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Box("Lose Condition: " + loseCondStateString);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the tiles prefabs in a vertical ways
        /// </summary>
        private void DrawTilesPrefabs()
        {
            GUILayout.Label("Prefabs:");
            GUILayout.BeginVertical();
            for (int i = 0; i < tiles.Count; i++)
            {
                DrawTile(tiles[i]);
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the cheats panel
        /// </summary>
        private void DrawCheats()
        {
            if (GUILayout.Button(visibleCheats ? "Hide Tiles" : "Show Tiles", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                visibleCheats = !visibleCheats;
                SpawnerActivation(visibleCheats);

            }
            if (visibleCheats)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                GUIStyle style = new GUIStyle(GUI.skin.box);
                style.fontStyle = FontStyle.BoldAndItalic;
                GUILayout.Box("------ CHEATS ------", style);

                GUILayout.BeginHorizontal();
                DrawLevelCheats();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                DrawTilesCheats();
                GUILayout.EndHorizontal();

                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Draws the power ups panel
        /// </summary>
        private void DrawPowerUps()
        {
            if (GUILayout.Button(visiblePowerUps ? "Hide Power Ups" : "Show Power Ups", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                visiblePowerUps = !visiblePowerUps;
            }
            if (visiblePowerUps)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                GUIStyle style = new GUIStyle(GUI.skin.box);
                style.fontStyle = FontStyle.BoldAndItalic;
                GUILayout.Box("------ Power Ups ------", style);

                GUILayout.BeginHorizontal();
                DrawPowerUpsList();
                GUILayout.EndHorizontal();

                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Draws the new power ups panel
        /// </summary>
        private void DrawNewPowerUps()
        {
            if (GUILayout.Button(visibleNewPowerUps ? "Hide New Power Ups" : "Show New Power Ups", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                visibleNewPowerUps = !visibleNewPowerUps;
            }
            if (visibleNewPowerUps)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                GUIStyle style = new GUIStyle(GUI.skin.box);
                style.fontStyle = FontStyle.BoldAndItalic;
                GUILayout.Box("------ Power Ups ------", style);

                GUILayout.BeginHorizontal();
                DrawNewPowerUpsList();
                GUILayout.EndHorizontal();

                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Draws the level cheats
        /// </summary>
        private void DrawLevelCheats()
        {
            GUILayout.BeginVertical();
            GUILayout.Box("LEVEL:");
            GUILayout.BeginHorizontal();

            // The Next Board button is only drawn while another board exists.
            if (Match3BoardGameLogic.Instance.HasNextBoard() && GUILayout.Button("Next Board", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                Match3BoardGameLogic.Instance.ShowNextBoard(null);
            }
            if (GUILayout.Button("Win", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                Match3BoardGameLogic.Instance.TryWinGame();
            }
            if (GUILayout.Button("Lose", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                Match3BoardGameLogic.Instance.TryLoseGame();
            }
            if(GUILayout.Button("Reload", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {                
                // Reloading the active scene destroys this object too, and OnDestroy restores
                // input and the time scale.
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            if (GUILayout.Button("Reshuffle", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                // The shuffle result is ignored; the callback is empty.
                ControllerManager.Instance.GetController<BoardShuffleController>().ForceReshuffle((result, pieces) => { });
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the tiles cheats
        /// </summary>
        private void DrawTilesCheats()
        {
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Space(padding);
            GUILayout.Box("TILES:");
            GUILayout.Space(padding);
            // The grid order must match INDEX_TILES_PREFABS (0) and INDEX_TILES_TYPE (1).
            tileOptionsIndex = GUILayout.SelectionGrid(tileOptionsIndex, tileOptions, 2);
            GUILayout.BeginVertical();
            if (tileOptionsIndex == INDEX_TILES_TYPE)
            {
                DrawTypesAndColors();
            }
            else
            {
                DrawTilesPrefabs();
            }
            GUILayout.EndVertical();
            // When checked, clicking a spawner cell queues the tile into that spawner instead of
            // placing it directly.
            setNextTileToSpawn = GUILayout.Toggle(setNextTileToSpawn, "Set next tile to spawn");
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the power ups list in a vertical ways
        /// </summary>
        private void DrawPowerUpsList()
        {
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Space(padding);
            GUILayout.Box("PowerUps:");
            GUILayout.Space(padding);
            GUILayout.Label("Prefabs:");
            GUILayout.BeginVertical();
            for (int i = 0; powerUps != null && i < powerUps.Count; i++)
            {
                DrawPU(powerUps[i]);
            }
            GUILayout.EndVertical();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the new power ups list in a vertical ways
        /// </summary>
        private void DrawNewPowerUpsList()
        {
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Space(padding);
            GUILayout.Box("PowerUps:");
            GUILayout.Space(padding);
            GUILayout.Label("Prefabs:");
            GUILayout.BeginVertical();
            for (int i = 0; newPowerUps != null && i < newPowerUps.Count; i++)
            {
                DrawNewPU(newPowerUps[i]);
            }
            GUILayout.EndVertical();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the types and colors in a horizontally way
        /// </summary>
        private void DrawTypesAndColors()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Space(padding);
            GUILayout.BeginVertical();
            GUILayout.Label("Types:");
            for (int i = 0; i < tileTypes.Count; i++)
            {
                DrawTileType(tileTypes[i]);
            }
            GUILayout.EndVertical();
            GUILayout.BeginVertical();
            GUILayout.Label("Allowed colors:");
            if (currentTileColors != null && currentTileColors.Count > 0)
            {
                for (int i = 0; i < currentTileColors.Count; i++)
                {
                    DrawTileColor(currentTileColors[i]);
                }
            }
            else
            {
                GUILayout.Space(padding);
                GUILayout.Box("None", GUI.skin.button, GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth));
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws the tile with its image and its name
        /// </summary>
        /// <param name="Tile"></param>
        private void DrawTile(DefaultTile tile)
        {
            GUILayout.Space(padding);
            DrawWithColor(tile == selectedTile, selectionColor, () =>
            {                
                // Tile images are generated once per prefab and cached in textureByTileDictionary.
                if (GUILayout.Button(new GUIContent(GetTileName(tile), GetTileImage(tile)), GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    selectedTile = tile;
                }
            });

        }

        /// <summary>
        /// Draws the power up with its image and its name
        /// </summary>
        /// <param name="powerUp"></param>
        private void DrawPU(BasicPowerUp powerUp)
        {
            GUILayout.Space(padding);
            DrawWithColor(powerUp == selectedPowerUp, selectionColor, () =>
            {
                if (GUILayout.Button(new GUIContent(GetPowerUpName(powerUp), GetPowerUpImage(powerUp)), GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    selectedPowerUp = powerUp;
                    // Selecting a power-up uses it at once; there is no separate confirm step.
                    SpawnPowerUp();
                }
            });
        }

        /// <summary>
        /// Draws the power up with its image and its name
        /// </summary>
        /// <param name="powerUp"></param>
        private void DrawNewPU(AbstractPowerUp powerUp)
        {
            GUILayout.Space(padding);
            DrawWithColor(powerUp == newSelectedPowerUp, selectionColor, () =>
            {
                if (GUILayout.Button(new GUIContent(powerUp.gameObject.name, GetNewPowerUpImage(powerUp)), GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    newSelectedPowerUp = powerUp;
                    // The new power-up is selected only if the controller's CanSelect allows it.
                    SpawnNewPowerUp();
                }
            });
        }

        /// <summary>
        /// Gets tile name based on type and color
        /// </summary>
        /// <param name="tile"></param>
        /// <returns></returns>
        private string GetTileName(DefaultTile tile)
        {
            string res = string.Empty;

            // Colorless tiles show just the prefab name, for example "Bomb"; colored ones append
            // the color, for example "Gem (Red)".
            if(tile.TileColor != TileColorType.None)
            {
                res = " (" + tile.TileColor + ")";
            }

            return tile.gameObject.name + res;
        }

        /// <summary>
        /// Gets the power up name
        /// </summary>
        /// <param name="powerUp"></param>
        /// <returns></returns>
        private string GetPowerUpName(BasicPowerUp powerUp)
        {            
            return powerUp.gameObject.name;
        }

        /// <summary>
        /// Gets the tile image generated
        /// </summary>
        /// <param name="tile"></param>
        /// <returns></returns>
        private Texture GetTileImage(DefaultTile tile)
        {
            Texture res = null;

            // A tile whose sprite cannot be read caches null, so it is not retried and its button
            // shows text only.
            if (!textureByTileDictionary.TryGetValue(tile, out res))
            {
                res = GenerateTileImage(tile);
                textureByTileDictionary.Add(tile, res);
            }

            return res;
        }

        /// <summary>
        /// Gets the power up image
        /// </summary>
        /// <param name="powerUp"></param>
        /// <returns></returns>
        private Texture GetPowerUpImage(BasicPowerUp powerUp)
        {
            Texture res = null;

            return res;
        }

        /// <summary>
        /// Gets the new power up image
        /// </summary>
        /// <param name="powerUp"></param>
        /// <returns></returns>
        private Texture GetNewPowerUpImage(AbstractPowerUp powerUp)
        {
            Texture res = null;

            return res;
        }

        /// <summary>
        /// Creates a texture based on a graphic of the tile
        /// </summary>
        /// <param name="tile"></param>
        /// <returns></returns>
        private Texture GenerateTileImage(DefaultTile tile)
        {
            SpriteRenderer sr = tile.GetComponentInChildren<SpriteRenderer>();
            if (sr == null)
            {
                return null;
            }
            Sprite sp = sr.sprite;
            if (sp == null)
            {
                return null;
            }
            Texture2D oldTex = sp.texture;
            // Copy the raw data into a fresh texture of the same format so GetPixels can read it.
            // A sprite's own texture may not be readable.
            Texture2D texture = new Texture2D(oldTex.width, oldTex.height, oldTex.format, oldTex.mipmapCount > 1);
            texture.LoadRawTextureData(oldTex.GetRawTextureData());
            texture.Apply();
            // Crop out just the sprite rect, because a packed texture can hold many sprites.
            Texture2D spriteTex = new Texture2D((int)sp.textureRect.width, (int)sp.textureRect.height);
            Color[] colors = texture.GetPixels((int)sp.textureRect.x, (int)sp.textureRect.y, (int)sp.textureRect.width, (int)sp.textureRect.height);
            Destroy(texture);
            spriteTex.SetPixels(colors);
            spriteTex.Apply();

            return spriteTex;
        }

        /// <summary>
        /// Draws a tile type
        /// </summary>
        /// <param name="tileType"></param>
        private void DrawTileType(TileType tileType)
        {
            GUILayout.Space(padding);
            DrawWithColor(tileType == selectedType, selectionColor, () =>
            {
                if (GUILayout.Button(tileType.ToString(), GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    SelectTileType(tileType);
                }
            });
        }

        /// <summary>
        /// Draws a tile color
        /// </summary>
        /// <param name="tileColor"></param>
        private void DrawTileColor(TileColorType tileColor)
        {
            GUILayout.Space(padding);
            DrawWithColor(tileColor == selectedColor, selectionColor, () =>
            {
                if (GUILayout.Button(GetTileColorName(tileColor), GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    selectedColor = tileColor;
                }
            });
        }

        /// <summary>
        /// Gets the tile color name
        /// </summary>
        /// <param name="tileColor"></param>
        /// <returns></returns>
        private string GetTileColorName(TileColorType tileColor)
        {
            string res = tileColor.ToString();
            if(tileColor == TileColorType.None)
            {
                // None is the "pick a random color at spawn" option, so it is shown as Random.
                res = "Random";
            }
            return res;
        }

        /// <summary>
        /// Gets colors by type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<TileColorType> GetColorsByType(TileType type)
        {
            List<TileColorType> res = null;

            tileColorsByTypes.TryGetValue(type, out res);

            return res;
        }

        /// <summary>
        /// Selects the color type and updates the possible colors list
        /// </summary>
        /// <param name="type"></param>
        private void SelectTileType(TileType type)
        {            
            selectedType = type;
            currentTileColors = new List<TileColorType>();
            currentPossibleTileColors = new List<TileColorType>();

            List<TileColorType> typeColors = GetColorsByType(type);
            if (typeColors != null && typeColors.Count > 0)
            {
                // None (Random) always goes first in the color list, ahead of the type's real
                // colors.
                currentTileColors.Add(TileColorType.None);
                currentTileColors.AddRange(GetColorsByType(type));
                currentTileColors = currentTileColors.Distinct().ToList();

                currentPossibleTileColors.AddRange(currentTileColors);
                // currentPossibleTileColors holds only real colors; SpawnTile draws from it when
                // Random is chosen.
                currentPossibleTileColors.Remove(TileColorType.None);
            }
            //Instantiate tiles with no color if there aren't any possible selectable colors
            if (currentTileColors != null && currentTileColors.Count == 1 && currentTileColors.Contains(TileColorType.None))
            {
                // If a type has only colorless tiles, both lists are emptied. The panel then shows
                // "None", and spawning uses None with no random draw.
                currentTileColors.Clear();
                currentPossibleTileColors.Clear();
            }

            selectedType = type;
            // Changing the type always resets the color to Random.
            selectedColor = TileColorType.None;
        }

        /// <summary>
        /// Draws something with a text forcing a different back and text color
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="drawAction"></param>
        private void DrawWithColor(bool condition, Color color, System.Action drawAction)
        {
            // The previous colors are saved and put back after drawing, so the tint does not leak
            // into widgets drawn later.
            Color contentColor = GUI.contentColor;
            Color backColor = GUI.backgroundColor;

            if (condition)
            {
                GUI.contentColor = color;
                GUI.backgroundColor = color;
            }

            if (drawAction != null)
            {
                drawAction();
            }

            if (condition)
            {
                GUI.contentColor = contentColor;
                GUI.backgroundColor = backColor;
            }
        }

        /// <summary>
        /// Draws something with a text forcing a different back and text color depending if the passed condition is true or false
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="trueColor"></param>
        /// <param name="falseColor"></param>
        /// <param name="drawAction"></param>
        private void DrawWithColor(bool condition, Color trueColor, Color falseColor , System.Action drawAction)
        {
            // Unlike the single-color overload, this one always tints, using the false color when
            // the condition does not hold.
            Color contentColor = GUI.contentColor;
            Color backColor = GUI.backgroundColor;

            if (condition)
            {
                GUI.contentColor = trueColor;
                GUI.backgroundColor = trueColor;
            }
            else
            {
                GUI.contentColor = falseColor;
                GUI.backgroundColor = falseColor;
            }

            if (drawAction != null)
            {
                drawAction();
            }   
            
            GUI.contentColor = contentColor;
            GUI.backgroundColor = backColor;            
        }         

        private void DrawBoardPiecesSelection()
        {
            if(Match3BoardGameLogic.Instance == null || Match3BoardGameLogic.Instance.CurrentBoardData == null)
            {
                return;
            }
            Match3BoardGameLogic.Instance.CurrentBoardData.ApplyActionToAll((piece) =>
            {
                DrawBoardPieceSelection(piece);
            });
        }
        private void DrawBoardPiecesStatus()
        {
            if (Match3BoardGameLogic.Instance == null || Match3BoardGameLogic.Instance.CurrentBoardData == null)
            {
                return;
            }
            Match3BoardGameLogic.Instance.CurrentBoardData.ApplyActionToAll((piece) =>
            {
                DrawBoardPieceStatus(piece);
            });
        }

        private void DrawDrawTilesStatus()
        {
            if (Match3BoardGameLogic.Instance == null || Match3BoardGameLogic.Instance.CurrentBoardData == null)
            {
                return;
            }
            Match3BoardGameLogic.Instance.CurrentBoardData.ApplyActionToAll((piece) =>
            {
                if (piece.Tile != null)
                {
                    DrawTileStatus(piece.Tile);
                }
            });
        }

        #endregion

        #region Debug Tools

        /// <summary>
        /// Draws the debug tools panel
        /// </summary>
        private void DrawDebugTools()
        {
            if (GUILayout.Button(visibleDebugTools ? "Hide Debug Tools" : "Show Debug Tools", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
            {
                visibleDebugTools = !visibleDebugTools;
            }
            if (visibleDebugTools)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                GUIStyle style = new GUIStyle(GUI.skin.box);
                style.fontStyle = FontStyle.BoldAndItalic;
                GUILayout.Box("------ DEBUG TOOLS ------", style);

                if (GUILayout.Button(visibleBoardPiecesStatus ? "Hide Board Pieces Status" : "Show Board Pieces Status", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    visibleBoardPiecesStatus = !visibleBoardPiecesStatus;
                }

                if(GUILayout.Button(visibleTilesStatus ? "Hide Tiles Status" : "Show Tiles Status", GUILayout.Height(buttonHeight), GUILayout.MinWidth(buttonWidth)))
                {
                    visibleTilesStatus = !visibleTilesStatus;
                }

                GUILayout.BeginHorizontal();
                GUILayout.Label("Time Scale (" + Time.timeScale + ")", GUILayout.Width(150));
                Time.timeScale = GUILayout.HorizontalSlider(Time.timeScale, minTimeScale, maxTimeScale);
                GUILayout.EndHorizontal();

                if (visibleBoardPiecesStatus)
                {
                    GUILayout.BeginHorizontal();
                    visibleSpawnersInfo = GUILayout.Toggle(visibleSpawnersInfo, "Show spawners info in board pieces");
                    visibleHealthInBoardPieces = GUILayout.Toggle(visibleHealthInBoardPieces, "Show health in board pieces");
                    GUILayout.EndHorizontal();
                }

                if (visibleTilesStatus)
                {
                    visibleTilesIds = GUILayout.Toggle(visibleTilesIds, "Show tiles IDs");                    
                }

                if(visibleBoardPiecesStatus || visibleTilesStatus)
                {
                    GUILayout.BeginHorizontal();
                    visibleBoardElementsInfo = GUILayout.Toggle(visibleBoardElementsInfo, "Show board elements info");
                    GUILayout.EndHorizontal();
                }

                if (visibleBoardElementsInfo)
                {
                    activateSelectionForBoardElementsInfo = GUILayout.Toggle(activateSelectionForBoardElementsInfo, "Activate selection for showing board elements info");
                    
                }

                GUILayout.BeginHorizontal();
                visibleStabilityCheckerInfo = GUILayout.Toggle(visibleStabilityCheckerInfo, "Show Stability Checker info");
                StabilityChecker.Instance.activateLog = visibleStabilityCheckerInfo;
                GUILayout.EndHorizontal();


                if (visibleBoardElementsInfo)
                {
                    if (visibleBoardPiecesStatus)
                    {
                        DrawSelectedBoardPieceInfo();
                    }

                    if(visibleTilesStatus)
                    {
                        DrawSelectedTileInfo();
                    }
                }

                if(visibleStabilityCheckerInfo)
                {
                    DrawStabilityCheckerLockObjects();
                }
                          
                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Draws the board piece status
        /// </summary>
        /// <param name="boardPiece"></param>
        private void DrawBoardPieceStatus(Match3BoardPiece boardPiece)
        {
            Vector3 boardMin;
            Vector3 boardMax;
            GetBoardPieceBounds(boardPiece, out boardMin, out boardMax);
            
            Vector3 cellMinWorldPos = new Vector3(boardMin.x, boardMax.y, 0);
            Vector3 cellMinScreenPos = catchingCamera.WorldToScreenPoint(cellMinWorldPos);
            float x = cellMinScreenPos.x;
            // Screen points have their origin at the bottom-left, while GUI rects use the
            // top-left, so y is flipped. For example, on a 1080 px screen a point at y=900 is
            // drawn at 180.
            float y = Screen.height - cellMinScreenPos.y;

            // The cell button sits over the whole piece; clicking it picks the piece for the info
            // box when selection is active, and also its tile when tile status is shown.
            if (DrawCell(x, y, "[" + boardPiece.BoardCoord.row + "," + boardPiece.BoardCoord.col + "]"))
            {
                if(activateSelectionForBoardElementsInfo)
                {
                    SelectBoardPieceToDraw(boardPiece);
                    if (visibleTilesStatus && boardPiece.Tile != null)
                    {
                        SelectTileToDraw(boardPiece.Tile);
                    }
                }
            }  
            if(!boardPiece.IsEmpty)
            {
                // The owner icon goes in the lower-left corner and the lock icon in the
                // lower-right, both offset by boardPieceIconLocalPos.
                DrawBoardElementIcon(x, y + boardPieceIconLocalPos, boardPiece.owner != null, ownerIconTexture);
                DrawBoardElementIcon(x + boardPieceIconLocalPos, y + boardPieceIconLocalPos, boardPiece.IsLocked, lockIconTexture, unlockIconTexture);

                if (boardPiece.IsTileSpawner && visibleSpawnersInfo)
                {
                    string text = "\n";
                    TileType tileNextType;
                    TileColorType tileNextColor;
                    GetNextTileToSpawn(boardPiece, out tileNextType, out tileNextColor);
                    // Count here means the spawner picks the type at random, shown as "R".
                    if (tileNextType == TileType.Count)
                    {
                        text += "R";
                    }
                    else
                    {
                        text += tileNextType.ToString();
                    }

                    // The spawner, health, D and SD labels all share the top-left box. The leading
                    // line breaks stack them on separate lines rather than overlapping.
                    GUI.Box(new Rect(x, y, boardElementIconSize, boardElementIconSize), text, boardElementIconStyle);
                }

                if (visibleHealthInBoardPieces)
                {
                    GUI.Box(new Rect(x, y, boardElementIconSize, boardElementIconSize), "H=" + boardPiece.Health.ToString(), boardElementIconStyle);
                }                

                if (boardPiece.IsDestroying)
                {
                    GUI.Box(new Rect(x, y, boardElementIconSize, boardElementIconSize), "\nD", boardElementIconStyle );
                }

                if(boardPiece.sourceDestroy != null)
                {
                    GUI.Box(new Rect(x, y, boardElementIconSize, boardElementIconSize), "\n\nSD", boardElementIconStyle);
                }
            }            
        }

        /// <summary>
        /// Draws the tiles status
        /// </summary>
        /// <param name="tile"></param>
        private void DrawTileStatus(DefaultTile tile)
        {
            if(tile == null)
            {
                return;
            }

            View tileView = tile.view;
            if(tileView == null)
            {
                return;
            }

            Renderer renderer = tileView.GetComponentInChildren<Renderer>();
            if(renderer == null)
            {
                return;
            }

            // Tiles are placed from their renderer bounds rather than a collider, so the overlay
            // follows the tile while it moves.
            Vector3 boardMin = renderer.bounds.min;
            Vector3 boardMax = renderer.bounds.max;

            Vector3 cellMinWorldPos = new Vector3(boardMin.x, boardMax.y, 0);
            Vector3 cellMinScreenPos = catchingCamera.WorldToScreenPoint(cellMinWorldPos);
            float x = cellMinScreenPos.x;
            float y = Screen.height - cellMinScreenPos.y;

            string text = string.Empty;

            if(visibleTilesIds)
            {
                text = tile.GetInstanceID().ToString();
            }

            if (DrawCell(x, y, text))
            {
                // A tile click only selects the tile for the info box; it does not change the
                // selected board piece.
                if (visibleTilesStatus && activateSelectionForBoardElementsInfo)
                {
                    SelectTileToDraw(tile);
                }
            }

            DrawBoardElementIcon(x, y, tile.owner != null, ownerIconTexture);
        }

        /// <summary>
        /// Draws a texture in the Board Piece cell
        /// </summary>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="condition"></param>
        /// <param name="trueTexture"></param>
        /// <param name="falseTexture"></param>
        private void DrawBoardElementIcon(float posX, float posY, bool condition, Texture2D trueTexture, Texture2D falseTexture = null)
        {
            // With no false texture, nothing is drawn when the condition is false.
            Texture2D texture = (condition ? trueTexture : falseTexture);

            if (texture != null)
            {
                GUI.Box(new Rect(posX, posY, boardElementIconSize, boardElementIconSize), texture, boardElementIconStyle);
            }
        }

        /// <summary>
        /// Selects the board piece to be used for drawing the information
        /// </summary>
        /// <param name="boardPiece"></param>
        private void SelectBoardPieceToDraw(Match3BoardPiece boardPiece)
        {
            if(boardPiece == null)
            {
                return;
            }

            var boardPieceGameObject = boardPiece.gameObject;

            selectedBoardPieceToDraw = boardPiece;
        }

        /// <summary>
        /// Selects the tile to be used for drawing the information
        /// </summary>
        /// <param name="tile"></param>
        private void SelectTileToDraw(DefaultTile tile)
        {
            if(tile == null)
            {
                return;
            }

            var tileGameObject = tile.gameObject;

            selectedTileToDraw = tile;
        }

        /// <summary>
        /// Draws the selected board piece info
        /// </summary>
        private void DrawSelectedBoardPieceInfo()
        {
            if (selectedBoardPieceToDraw == null)
            {
                return;
            }

            string boardPieceInfo = "Name = " + selectedBoardPieceToDraw.name + "\n";
            boardPieceInfo += "Health = " + selectedBoardPieceToDraw.Health + "\n";
            boardPieceInfo += "Type = " + selectedBoardPieceToDraw.boardPieceType + "\n";
            boardPieceInfo += "IsLocked = " + selectedBoardPieceToDraw.IsLocked + "\n";
            boardPieceInfo += "IsDestroying = " + selectedBoardPieceToDraw.IsDestroying + "\n";
            if(selectedBoardPieceToDraw.Tile != null)
            {                
                boardPieceInfo += "Tile = " + selectedBoardPieceToDraw.Tile.gameObject.name + "\n";
            }
            else
            {
                boardPieceInfo += "Tile = None\n";
            }
            boardPieceInfo += "Owner = " + selectedBoardPieceToDraw.owner + "\n";
            
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.BeginHorizontal();            
            GUILayout.Box("Board Piece Info: ");
            GUILayout.Box(boardPieceInfo);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the selected tile info
        /// </summary>
        private void DrawSelectedTileInfo()
        {
            if(selectedTileToDraw == null)
            {
                return;
            }

            string tileInfo = "Name = " + selectedTileToDraw.name + "\n";
            tileInfo += "Health = " + selectedTileToDraw.Health + "\n";
            tileInfo += "Type = " + selectedTileToDraw.TileType + "\n";
            tileInfo += "Color = " + selectedTileToDraw.TileColor + "\n";
            // This assumes the selected tile still has a board piece.
            tileInfo += "BoardPiece = " + selectedTileToDraw.BoardPiece.name + "\n";
            tileInfo += "IsLocked = " + selectedTileToDraw.IsLocked + "\n";
            tileInfo += "IsDestroying = " + selectedTileToDraw.IsDestroying + "\n";
            tileInfo += "IsTileSwitching = " + selectedTileToDraw.IsTileSwitching + "\n";
            tileInfo += "IsTileCombining = " + selectedTileToDraw.IsTileCombining + "\n";
            tileInfo += "IsJustSpawned = " + selectedTileToDraw.IsJustSpawned + "\n";
            tileInfo += "IsMoving = " + selectedTileToDraw.movement.IsMoving + "\n";
            tileInfo += "Owner = " + selectedTileToDraw.owner + "\n";

            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.BeginHorizontal();
            GUILayout.Box("Tile Info: ");
            GUILayout.Box(tileInfo);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws stability checker lock objects
        /// </summary>
        private void DrawStabilityCheckerLockObjects()
        {
            if(StabilityChecker.Instance == null || StabilityChecker.Instance.lockObjets == null)
            {
                return;
            }

            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.Box("Stability Checker Lock Objects: ");

            var stabilityCheckerLockObj = StabilityChecker.Instance.lockObjets;

            GUILayout.Label("UnStableLock = " + StabilityChecker.Instance.UnStableLock);

            foreach (KeyValuePair<Object, int> entry in stabilityCheckerLockObj)
            {
                // Destroyed objects can stay as keys in the dictionary; Unity's null check skips
                // them.
                if(entry.Key == null)
                {
                    continue;
                }
                GUILayout.Label("Obj = " + entry.Key.name + ":" + entry.Key.GetInstanceID() + ". Locks = " + entry.Value);
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws a cell with the board piece selection
        /// </summary>
        /// <param name="boardPiece"></param>
        private void DrawBoardPieceSelection(Match3BoardPiece boardPiece)
        {
            Vector3 boardMin;
            Vector3 boardMax;
            GetBoardPieceBounds(boardPiece, out boardMin, out boardMax);
            
            Vector3 cellMinWorldPos = new Vector3(boardMin.x, boardMax.y, 0);
            Vector3 cellMinScreenPos = catchingCamera.WorldToScreenPoint(cellMinWorldPos);
            float x = cellMinScreenPos.x;
            float y = Screen.height - cellMinScreenPos.y;

            if (DrawCell(x, y))
            {
                SpawnTile(boardPiece.BoardCoord);
            }
        }

        /// <summary>
        /// Draws a cell in the board position with cheats visible
        /// </summary>
        /// <param name="posX">Screen x position</param>
        /// <param name="posY">Screen y position</param>
        /// <param name="text">Text</param>
        /// <returns></returns>
        private bool DrawCell(float posX, float posY, string text = "")
        {
            if(!showCells)
            {
                // When showCells is off, the custom style is used, so the buttons are invisible
                // but still clickable.
                return GUI.Button(new Rect(posX, posY, boardPieceCellScreenSize, boardPieceCellScreenSize), text, boardPieceCellStyle);
            }
            else
            {
                return GUI.Button(new Rect(posX, posY, boardPieceCellScreenSize, boardPieceCellScreenSize), text);
            }
        }

        /// <summary>
        /// Spawns a tile in a board piece
        /// </summary>
        /// <param name="boardCoord"></param>
        private void SpawnTile(BoardCoord boardCoord)
        {
            TileType typeForTile = TileType.NORMAL;
            TileColorType colorForTile = TileColorType.None;
            // The prefab tab uses the chosen prefab's type and color. Otherwise, or when no prefab
            // is chosen, the type and color selection is used.
            if (tileOptionsIndex == INDEX_TILES_PREFABS && selectedTile != null)
            {
                typeForTile = selectedTile.TileType;
                colorForTile = selectedTile.TileColor;
            }
            else
            {
                typeForTile = selectedType;
                colorForTile = selectedColor;

                // Random color resolves here, once per click, from the real colors of the selected
                // type.
                if (colorForTile == TileColorType.None && currentPossibleTileColors.Count > 0)
                {
                    int randomIndex = Random.Range(0, currentPossibleTileColors.Count);
                    colorForTile = currentPossibleTileColors[randomIndex];
                }
            }
            // Nothing is placed while the type is still Count, meaning no type has been chosen.
            if (typeForTile != TileType.Count)
            {
                if (setNextTileToSpawn)
                {
                    Match3BoardPiece piece = Match3BoardGameLogic.Instance.CurrentBoardData[boardCoord];
                    // With "next tile to spawn" on, clicks on cells that are not spawners do
                    // nothing.
                    if (piece.IsTileSpawner)
                    {
                        SetNextSpawnTile(piece, typeForTile, colorForTile);
                    }
                }
                else
                {
                    SpawnTile(boardCoord, typeForTile, colorForTile);
                }
            }
        }

        /// <summary>
        /// Spawns Power Up from the board
        /// </summary>
        private void SpawnPowerUp()
        {
            if (selectedPowerUp != null && selectedPowerUp.CanBeUsed())
            {
                Match3BoardGameLogic.Instance.CurrentBoardData.PowerUpProvider.SelectPowerUp(selectedPowerUp.id);
                BasicPowerUp.OnFinishUsingPowerUp += (pu) => { };
            }
        }

        /// <summary>
        /// Spawn New Power Up from the board
        /// </summary>
        private void SpawnNewPowerUp()
        {
            if(newSelectedPowerUp != null)
            {
                PowerUpsController puController = ControllerManager.Instance.GetController<PowerUpsController>();
                if(puController.CanSelect(newSelectedPowerUp.id))
                {
                    puController.SelectPowerUp(newSelectedPowerUp.id, true);
                }
            }
        }

        /// <summary>
        /// Spawns the tile in a board piece
        /// </summary>
        /// <param name="boardCoord"></param>
        /// <param name="type"></param>
        /// <param name="color"></param>
        private void SpawnTile(BoardCoord boardCoord, TileType type, TileColorType color)
        {                    
            Match3BoardGameLogic.Instance.CurrentBoardData.BoardRenderer.SpawnSpecificTileAt(boardCoord, type, color, null, false);
            // The board is re-checked right after the tile is placed, so matches formed by it can
            // resolve.
            Match3BoardGameLogic.Instance.TryCheckStableBoard();
        }
        
        /// <summary>
        /// Sets next tile to spawn
        /// </summary>
        /// <param name="boardPiece"></param>
        /// <param name="type"></param>
        /// <param name="color"></param>
        private void SetNextSpawnTile(Match3BoardPiece boardPiece, TileType type, TileColorType color)
        {            
            TileSpawnerBehaviour tileSpawner = boardPiece.GetComponent<TileSpawnerBehaviour>();
            List<TileSpawnRule> listOfSpawnRule = tileSpawner.tileSpawnRules;
            int inRuleIdx = tileSpawner.currentSpawnRuleIdx;

            TileSpawnRule newRule = new TileSpawnRule();

            newRule.ownerList = listOfSpawnRule;
                        
            // The inserted rule runs once. Because it goes in at the spawner's current index, it
            // is the very next rule used, ahead of the rule that was current before.
            newRule.numberOfExecutions = 1;
            // This relies on a new TileSpawnRule already holding one entry.
            RuleEntry entry = newRule.ruleEntries[0];
            entry.randomType = false;
            entry.randomColor = false;

            entry.RuleTileType = type;
            entry.RuleTileColor = color;

            listOfSpawnRule.Insert(inRuleIdx, newRule);

        }

        /// <summary>
        /// Gets type and color for next tile to spawn
        /// </summary>
        /// <param name="boardPiece"></param>
        /// <param name="type"></param>
        /// <param name="color"></param>
        private void GetNextTileToSpawn(Match3BoardPiece boardPiece, out TileType type, out TileColorType color)
        {
            type = TileType.Count;
            color = TileColorType.None;
            TileSpawnerBehaviour tileSpawner = boardPiece.GetComponent<TileSpawnerBehaviour>();
            List<TileSpawnRule> listOfSpawnRule = tileSpawner.tileSpawnRules;
            int inRuleIdx = tileSpawner.currentSpawnRuleIdx;

            TileSpawnRule selectedRule = null;

            if(listOfSpawnRule.Count > 0)
            {
                // An index past the end wraps to the first rule.
                if (inRuleIdx >= listOfSpawnRule.Count)
                {
                    inRuleIdx = 0;
                }
                // When the current rule hands off to the next one, the preview looks one rule
                // ahead. It never looks more than one rule ahead.
                if (listOfSpawnRule[inRuleIdx].continueWithNextSpawnRule && listOfSpawnRule.Count > (inRuleIdx + 1))
                {
                    selectedRule = listOfSpawnRule[inRuleIdx + 1];
                }
                else
                {
                    selectedRule = listOfSpawnRule[inRuleIdx];
                }
            }

            // Rules with zero or several entries are shown as random (Count, None), because no
            // single next tile can be named.
            if (selectedRule != null && selectedRule.ruleEntries.Count == 1)
            {
                RuleEntry entry = selectedRule.ruleEntries[0];

                if (entry.randomType)
                {
                    type = TileType.Count;
                }
                else
                {
                    type = entry.RuleTileType;
                }

                if (entry.randomColor)
                {
                    color = TileColorType.None;
                }
                else
                {
                    color = entry.RuleTileColor;
                }
            }

        }

        /// <summary>
        /// Spawner activation
        /// To be used in the tile spawner cheats
        /// </summary>
        /// <param name="active"></param>
        private void SpawnerActivation(bool active)
        {
            // Repeated calls with the same state do nothing, so game input is not toggled twice.
            if (active == currentSpawnerActivation)
            {
                return;
            }

            currentSpawnerActivation = active;

            // Game input is off while cheat cells are active, so clicks place tiles instead of
            // moving them.
            GameInputActivation(!active);
        }

        /// <summary>
        /// Updates win condition status
        /// </summary>
        private void UpdateWinCondStatus()
        {
            if(winCondition == null)
            {
                return;
            }
            // The status is wrapped in brackets, for example "[3/10]".
            winCondStateString = "[" + winCondition.GetCurrentStatusString() + "]";
        }

        /// <summary>
        /// Updates lose condition status
        /// </summary>
        private void UpdateLoseCondStatus()
        {
            if(loseCondition == null)
            {
                return;
            }
            loseCondStateString = "[" + loseCondition.GetCurrentStatusString() + "]";
        }

        /// <summary>
        /// Activates/deactivates input
        /// </summary>
        /// <param name="active"></param>
        private void GameInputActivation(bool active)
        {
            if(EventSystem != null)
            {
                EventSystem.enabled = active;
            }

            if(AbstractTileInput.IsInstanceValid)
            {
                if(active)
                {
                    AbstractTileInput.Instance.EnableInput();
                }
                else
                {
                    AbstractTileInput.Instance.DisableInput();
                }
            }
        }

        #endregion     

        #endregion
    }

}
