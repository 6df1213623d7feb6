/*
 * Converts a BoardData scene object to and from a JSON-ready snapshot whose fields use short
 * property names. Serialize reads the board's GameObject and its components, including a child
 * ConfigLevel, the board controllers, the win and lose conditions and the board pieces, and stores
 * names, numbers and nested serializer objects. Deserialize writes that snapshot onto an existing
 * BoardData in a fixed order. Config sets are looked up first, because the tile provider,
 * conditions and pieces all fetch prefabs from them. Then the grid is created, pieces are
 * instantiated into it and deserialized, and controllers are instantiated last under a separate
 * child container.
 */
using System.Collections.Generic;
using UnityEngine;

using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.PowerUps;

namespace Pelmelio.Serialization
{
    /// <summary>
    /// Every field is public, so Newtonsoft writes each one, and the JsonProperty keys keep the
    /// saved text short.
    /// </summary>
    [System.Serializable]
    [CustomSerializer (typeof (BoardData))]
    public class BoardDataSO : ISerializableObject
    {
        /// <summary>
        /// id has no JsonProperty attribute, so it is written under its own member name. It holds
        /// the GameObject name with any "(Clone)" suffix removed.
        /// </summary>
        public string id;
        [Newtonsoft.Json.JsonProperty ("ti")]
        public string boardTemplateId;
        /// <summary>
        /// World position of the board transform, restored directly onto the transform on load.
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("p")]
        public Vector3 position;
        [Newtonsoft.Json.JsonProperty ("ds")]
        public DatabaseInfo databaseSetup;
        [Newtonsoft.Json.JsonProperty ("bs")]
        public BoardSetupInfo boardSetup;
        /// <summary>
        /// Stays null when the provider has no tile list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("td")]
        public List<LevelTileInfo> tilesData;
        [Newtonsoft.Json.JsonProperty ("pup")]
        public PowerUpProviderSO powerUpProvider;
        [Newtonsoft.Json.JsonProperty ("cl")]
        public ConfigLevelInfo configLevel;
        /// <summary>
        /// Stays null when no controllers are found.
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("ctrs")]
        public List<BoardControllerSO> controllers;
        [Newtonsoft.Json.JsonProperty ("wc")]
        public AbstractWinConditionSO winCond;
        [Newtonsoft.Json.JsonProperty ("lc")]
        public AbstractLoseConditionSO loseCond;
        /// <summary>
        /// Kept in the order the pieces were found; on load this order pairs each saved item with
        /// its instantiated piece.
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("bp")]
        public List<BoardPieceSO> boardPieces;

        public BoardDataSO ()
        { }

        public void Serialize (object obj)
        {
            // The caller must pass a BoardData, because the as-cast gives null for anything else.
            BoardData board = obj as BoardData;

            // We remove the "(Clone)" part from the name because we cannot get the name in PlayMode with children called the same way
            id = board.gameObject.name.Replace ("(Clone)", string.Empty);
            position = board.transform.position;
            // Empty template ids are normalized to null, so an empty id and a missing id are saved
            // the same way.
            if (!string.IsNullOrEmpty (board.boardTemplateId))
            {
                boardTemplateId = board.boardTemplateId;
            }
            else
            {
                boardTemplateId = null;
            }

            // Database setup
            databaseSetup = new DatabaseInfo ();
            // A missing power-up set leaves powerUpSet null; the other five set names are read
            // directly.
            if (board.PowerUpSet != null)
            {
                databaseSetup.powerUpSet = board.PowerUpSet.name;
            }
            databaseSetup.boardPieceSet = board.BoardPieceSet.name;
            databaseSetup.borderSet = board.BorderSet.name;
            databaseSetup.tileSet = board.TileSet.name;
            databaseSetup.winConditionsSet = board.WinConditionsSet.name;
            databaseSetup.loseConditionsSet = board.LoseConditionsSet.name;

            // Board setup
            boardSetup = new BoardSetupInfo ();
            boardSetup.rows = board.NumRows;
            boardSetup.columns = board.NumColumns;
            boardSetup.visibleRows = board.NumVisibleRows;
            // Renderer layout is copied only when a Match3BoardRenderer is present. Otherwise the
            // BoardSetupInfo defaults remain: useDefaultConfiguration is true and all distances
            // and offsets are zero.
            Match3BoardRenderer renderer = board.GetComponent<Match3BoardRenderer> ();
            if (renderer != null)
            {
                boardSetup.useDefaultConfiguration = renderer.useDefaultConfiguration;
                boardSetup.horizontalTileDistance = renderer.horizontalTileDistance;
                boardSetup.verticalTileDistance = renderer.verticalTileDistance;
                boardSetup.horizontalTileOffset = renderer.horizontalTileOffset;
                boardSetup.verticalTileOffset = renderer.verticalTileOffset;
            }

            // Board data provider
            BoardDataProvider boardDataProvider = board.GetComponent<BoardDataProvider> ();
            // Each tile entry is stored by its prefab's GameObject name, which Deserialize later
            // resolves through the board's TileSet.
            List<LevelTilesData> tilesDataList = boardDataProvider.tilesData;
            if (tilesDataList != null)
            {
                tilesData = new List<LevelTileInfo> ();
                for (int i = 0; i < tilesDataList.Count; ++i)
                {
                    LevelTilesData data = tilesDataList [i];
                    LevelTileInfo info = new LevelTileInfo ();
                    info.name = data.tile.gameObject.name;
                    info.probability = data.probability;
                    info.numMaxInBoard = data.numMaxInBoard;
                    info.numMaxTotal = data.numMaxTotal;
                    tilesData.Add (info);
                }
            }

            // PowerUp Provider (OPTIONAL)
            PowerUpProvider powerUpProvider = board.GetComponent<PowerUpProvider> ();
            // A PowerUpProviderSO is always created and given the component lookup result, which
            // is null when the board has no PowerUpProvider.
            this.powerUpProvider = new PowerUpProviderSO ();
            this.powerUpProvider.Serialize (powerUpProvider);

            // Config Level (OPTIONAL)
            ConfigLevel configLevel = board.GetComponentInChildren<ConfigLevel> ();
            // Only the first ConfigLevel found on the board or its children is saved; the field
            // stays null if there is none.
            if (configLevel != null)
            {
                this.configLevel = new ConfigLevelInfo ();
                this.configLevel.enableCombos = configLevel.CombosEnabled;
                this.configLevel.enableSideMoves = configLevel.SideMoves;
                this.configLevel.enableReshuffle = configLevel.Reshuffle;
                this.configLevel.enableSpawners = configLevel.SpawnersEnabled;
                this.configLevel.enableBorderManager = configLevel.EnableBorders;
                this.configLevel.enableFinalParty = configLevel.EnableFinalParty;
            }

            // Board Controllers
            AbstractBoardController[] controllers = board.GetComponentsInChildren<AbstractBoardController> ();
            // Each controller goes through the generic Serializer. Null results are dropped, so
            // the saved list can be shorter than the component array.
            if (controllers != null && controllers.Length > 0)
            {
                this.controllers = new List<BoardControllerSO> ();
                for (int i = 0; i < controllers.Length; ++i)
                {
                    AbstractBoardController controller = controllers [i];
                    BoardControllerSO controllerSO = Serializer.Serialize<BoardControllerSO> (controller);
                    if (controllerSO != null)
                    {
                        this.controllers.Add (controllerSO);
                    }
                }
            }

            // Win and lose condition
            AbstractWinCondition winCond = board.GetComponentInChildren<AbstractWinCondition> ();
            // Only one win condition and one lose condition are kept, each the first one found on
            // the board or its children.
            if (winCond != null)
            {
                this.winCond = Serializer.Serialize<AbstractWinConditionSO> (winCond);
            }
            AbstractLoseCondition loseCond = board.GetComponentInChildren<AbstractLoseCondition> ();
            if (loseCond != null)
            {
                this.loseCond = Serializer.Serialize<AbstractLoseConditionSO> (loseCond);
            }

            // Board Pieces
            Match3BoardPiece[] boardPieces = board.GetComponentsInChildren<Match3BoardPiece> ();
            // Pieces the Serializer cannot convert are skipped. The list is created whenever the
            // array is non-null, so it can be empty.
            if (boardPieces != null)
            {
                this.boardPieces = new List<BoardPieceSO> ();
                for (int i = 0; i < boardPieces.Length; ++i)
                {
                    Match3BoardPiece boardPiece = boardPieces [i];
                    BoardPieceSO boardPieceSO = Serializer.Serialize<BoardPieceSO> (boardPiece);
                    if (boardPieceSO == null)
                    {
                        continue;
                    }

                    this.boardPieces.Add (boardPieceSO);
                }
            }
        }

        public void Deserialize (object obj)
        {
            // As in Serialize, the object must be a BoardData.
            BoardData boardData = obj as BoardData;

            // Name, position and template id are applied unconditionally, so a null id or template
            // id from the JSON is written to the board as null.
            GameObject container = boardData.gameObject;
            container.name = this.id;
            boardData.transform.position = this.position;
            boardData.boardTemplateId = this.boardTemplateId;

            // Database setup
            if (databaseSetup != null)
            {
                boardData.PowerUpSet = DataController.GetConfigSet<PowerUpSet> (this.databaseSetup.powerUpSet);
                boardData.BoardPieceSet = DataController.GetConfigSet<BoardPieceSet> (this.databaseSetup.boardPieceSet);
                boardData.BorderSet = DataController.GetConfigSet<BorderSet> (this.databaseSetup.borderSet);
                boardData.TileSet = DataController.GetConfigSet<TileSet> (this.databaseSetup.tileSet);
                boardData.WinConditionsSet = DataController.GetConfigSet<WinConditionSet> (this.databaseSetup.winConditionsSet);
                boardData.LoseConditionsSet = DataController.GetConfigSet<LoseConditionSet> (this.databaseSetup.loseConditionsSet);
            }
            else
            {
                Debug.LogError ("[BoardDataSO] Wrong database");
            }

            // Board setup
            if (boardSetup != null)
            {
                boardData.NumRows = this.boardSetup.rows;
                boardData.NumColumns = this.boardSetup.columns;
                boardData.NumVisibleRows = this.boardSetup.visibleRows;
                // This block requires a Match3BoardRenderer on the board. It gives the renderer a
                // reference back to the BoardData before copying the saved layout into it.
                Match3BoardRenderer renderer = boardData.GetComponent<Match3BoardRenderer> ();
                renderer.boardData = boardData;
                renderer.useDefaultConfiguration = this.boardSetup.useDefaultConfiguration;
                renderer.horizontalTileDistance = this.boardSetup.horizontalTileDistance;
                renderer.verticalTileDistance = this.boardSetup.verticalTileDistance;
                renderer.horizontalTileOffset = this.boardSetup.horizontalTileOffset;
                renderer.verticalTileOffset = this.boardSetup.verticalTileOffset;
            }

            // Board data provider
            CreateBoardDataProvider (boardData);

            // PowerUp Provider (OPTIONAL)
            if (powerUpProvider != null)
            {
               // The local variable shadows the field: the component is fetched here, and
               // this.powerUpProvider is the saved serializer object that writes into it.
               PowerUpProvider powerUpProvider = boardData.GetComponent<PowerUpProvider> ();
                this.powerUpProvider.Deserialize (powerUpProvider);
            }

			//Probabilistic Board Controller
			ProbabilisticBoardController probabilisticBoardController = container.GetComponent<ProbabilisticBoardController>();
			// The controller is added when it is missing, so every loaded board has one whatever
			// the saved data holds.
			if (probabilisticBoardController == null)
				probabilisticBoardController = container.AddComponent<ProbabilisticBoardController>();

            // Config Level (OPTIONAL)
            if (this.configLevel != null)
            {
                // The ConfigLevel lives on a new child object. SetParent with false keeps its
                // local transform at the default origin relative to the board.
                GameObject configLevelGO = new GameObject ();
                configLevelGO.name = "ConfigLevel";
                configLevelGO.transform.SetParent (container.transform, false);
                ConfigLevel configLevel = configLevelGO.AddComponent<ConfigLevel> ();
                configLevel.CombosEnabled = this.configLevel.enableCombos;
                configLevel.SideMoves = this.configLevel.enableSideMoves;
                configLevel.Reshuffle = this.configLevel.enableReshuffle;
                configLevel.SpawnersEnabled = this.configLevel.enableSpawners;
                configLevel.EnableBorders = this.configLevel.enableBorderManager;
                configLevel.EnableFinalParty = this.configLevel.enableFinalParty;
            }

            // Board win and lose conditions
            if (winCond != null && boardData.WinConditionsSet != null)
            {
                // The condition is built from the board's set using the saved object, its id and
                // the board transform as parent. The result is used only to log a warning when it
                // is null.
                AbstractWinCondition winCond = LevelGameObjectSerializer.DeserializeSetItemById<AbstractWinCondition> (boardData.WinConditionsSet, this.winCond,
                    this.winCond.id, boardData.transform);
                if (winCond == null)
                {
                    Debug.LogWarning ("[BoardDataSO] There is no Win Condition Set selected or it is empty.");
                }
            } else
            {
                Debug.LogWarning ("[BoardDataSO] There is no Win Condition Set selected or it is empty.");
            }

            // Lose conditions follow the same path as win conditions, against LoseConditionsSet.
            if (loseCond != null && boardData.LoseConditionsSet != null)
            {
                AbstractLoseCondition loseCond = LevelGameObjectSerializer.DeserializeSetItemById<AbstractLoseCondition> (boardData.LoseConditionsSet, this.loseCond,
                    this.loseCond.id, boardData.transform);
                if (loseCond == null)
                {
                    Debug.LogWarning ("[BoardDataSO] There is no Lose Condition Set selected or it is empty.");
                }
            } else
            {
                Debug.LogWarning ("[BoardDataSO] There is no Lose Condition Set selected or it is empty.");
            }

            // Border manager
            if (configLevel != null && configLevel.enableBorderManager)
            {
                // Here configLevel is the saved ConfigLevelInfo field, not the ConfigLevel
                // component, whose scope ended above. A BorderManager is added only when one is
                // missing, and an existing one is left in place when borders are disabled or no
                // config was saved.
                BorderManager borderManager = container.GetComponent<BorderManager> ();
                if (borderManager == null)
                {
                   container.AddComponent<BorderManager> ();
                }
            }

            // Board controllers (should be serialized at the last position of the board gameobject)
            List<BoardPieceSO> boardPieces = this.boardPieces;
            // CreateGrid must run before any piece is placed, because CreateBoardPiece writes each
            // piece into the board's [row, col] indexer.
            boardData.CreateGrid ();
            GameObject controllerContainer = null;
            // The controller container is created before the pieces are instantiated, and only
            // when there are saved controllers.
            if (this.controllers != null && this.controllers.Count > 0)
            {
                controllerContainer = CreateBoardControllerContainer (boardData);
            }

            // Board pieces
            List<Match3BoardPiece> instantiatedBoardPieces = new List<Match3BoardPiece> ();
            // Pieces are built in two passes: first all are instantiated and placed in the grid,
            // then each is deserialized, so every piece's deserialization runs with the whole grid
            // filled. A failed instantiation adds null, which keeps the two lists index-aligned.
            for (int i = 0; i < boardPieces.Count; ++i)
            {
                Match3BoardPiece instantiatedBoardPiece = CreateBoardPiece (boardData, boardPieces [i]);
                instantiatedBoardPieces.Add (instantiatedBoardPiece);
            }

            for (int i = 0; i < boardPieces.Count; ++i)
            {
                BoardPieceSO boardPieceSO = boardPieces [i];
                Match3BoardPiece boardPiece = instantiatedBoardPieces [i];
                // Skips entries whose instantiation failed and saved items that are null.
                if (boardPieceSO != null && boardPiece != null)
                {
                    boardPieceSO.Deserialize (boardPiece);
                }
            }

            // Controllers
            if (controllerContainer != null && this.controllers != null && this.controllers.Count > 0)
            {
                // Controllers are instantiated in their saved order; CreateBoardController skips
                // entries whose id has no matching prefab.
                for (int i = 0; i < this.controllers.Count; ++i)
                {
                    BoardControllerSO controller = this.controllers [i];
                    CreateBoardController (controller, controllerContainer);
                }
            }
        }

        /// <summary>
        /// SetParent without the worldPositionStays argument keeps the new object's world position,
        /// which starts at the origin.
        /// </summary>
        GameObject CreateBoardControllerContainer (BoardData board)
        {
            GameObject container = new GameObject ("BoardControllers");
            container.transform.SetParent (board.transform);

            return container;
        }

        /// <summary>
        /// Rebuilds the provider's tile list from the saved names and requires a BoardDataProvider
        /// on the board and an assigned TileSet. Names not found in the TileSet are skipped. When
        /// no tiles were saved, the provider's existing list is left unchanged.
        /// </summary>
        void CreateBoardDataProvider (BoardData board)
        {
            GameObject container = board.gameObject;
            BoardDataProvider boardDataProvider = container.GetComponent<BoardDataProvider> ();
            if (tilesData != null && tilesData.Count > 0)
            {
                boardDataProvider.tilesData = new List<LevelTilesData> ();

                for (int i = 0; i < tilesData.Count; ++i)
                {
                    LevelTileInfo info = tilesData [i];

                    Transform tilePrefab = board.TileSet.GetPrefab (info.name);
                    if (tilePrefab == null)
                    {
                        continue;
                    }

                    LevelTilesData levelTileData = new LevelTilesData ();
                    levelTileData.tile = tilePrefab.GetComponent<DefaultTile> ();
                    levelTileData.probability = info.probability;
                    levelTileData.numMaxInBoard = info.numMaxInBoard;
                    levelTileData.numMaxTotal = info.numMaxTotal;
                    boardDataProvider.tilesData.Add (levelTileData);
                }
            }
        }

        /// <summary>
        /// Instantiates the piece prefab by id from BoardPieceSet under the board, positions it and
        /// registers it in the grid. If nothing is instantiated, it logs an error and returns null.
        /// </summary>
        Match3BoardPiece CreateBoardPiece (BoardData boardLevelData, BoardPieceSO boardPieceSO)
        {
            Match3BoardPiece boardPiece = LevelGameObjectSerializer.InstantiateItemById<Match3BoardPiece> (boardLevelData.BoardPieceSet, boardPieceSO.id, boardLevelData.transform);
            if (boardPiece == null)
            {
                Debug.LogError ("[BoardDataSO] There is no Board Piece Set selected or it is empty.");
                return null;
            }

            int row = boardPieceSO.row;
            int col = boardPieceSO.col;
            // Rows grow downward and columns grow to the right. For example, with row 2, col 3,
            // vertical distance 1.5, vertical offset 0.5, horizontal distance 1.2 and horizontal
            // offset -1, posY = -3 + 0.5 = -2.5 and posX = 3.6 - 1 = 2.6.
            float posY = -row * boardSetup.verticalTileDistance + boardSetup.verticalTileOffset;
            float posX = col * boardSetup.horizontalTileDistance + boardSetup.horizontalTileOffset;
            boardPiece.transform.localPosition = new Vector3 (posX, posY, 0);

            boardLevelData [row, col] = boardPiece;
            return boardPiece;
        }

        /// <summary>
        /// Builds one controller from the prefab that DataController returns for the saved id,
        /// parents it while keeping its local transform, and applies the saved values. A null input
        /// or an unknown id is skipped without logging.
        /// </summary>
        void CreateBoardController (BoardControllerSO boardControllerSO, GameObject boardControllerContainer)
        {
            if (boardControllerSO == null || boardControllerContainer == null)
            {
                return;
            }
            string controllerId = boardControllerSO.id;
            AbstractBoardController boardControllerPrefab = DataController.GetController (controllerId);
            if (boardControllerPrefab == null)
            {
                return;
            }

            AbstractBoardController booardController = GameObject.Instantiate (boardControllerPrefab);
            booardController.transform.SetParent (boardControllerContainer.transform, false);
            // Each instance is moved to the back, so after loading, the controllers keep
            // their saved order.
            booardController.transform.SetAsLastSibling ();
            boardControllerSO.Deserialize (booardController);
        }
    }
}
