/*
 * Builds the Game scene in code, one root at a time, and prints the board for the text screen.
 * Game wires up the cameras, a controller manager whose controllers are child objects fetched back
 * by type, the island match rules, tap and drag input, the board logic and the coin system. It
 * then builds the HUD, panels and popups on one canvas, hands those panels and the lose state from
 * LosePanel to GameFSM, and activates the roots last. Effects it loads by path, such as the hint,
 * reshuffle and coin effects, are the ones Assets registers. PrintBoard walks the current board
 * row by row and turns each cell into a short code through CellCode.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Input;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The Game scene: the board camera, the match-3 logic with its level loader, the controllers,
    /// the island matches finder with its rules, the tap input, GameManager, the HUD and panels on
    /// GameUI, the popups' layer and GameFSM with its states.
    /// </summary>
    public static partial class Scenes
    {
        static void Game()
        {
            var boardCamera = Build.Camera();
            var camera = boardCamera.gameObject;
            // The board camera's orthographic size is 8 (half the view height in world units). Its
            // mask takes every layer except UI, which the canvas's own UI camera draws.
            boardCamera.orthographicSize = 8f;
            boardCamera.cullingMask = ~(1 << LayerMask.NameToLayer("UI"));
            var cameraSize = camera.AddComponent<CameraSize>();
            // CameraSize uses the same camera both as its cached camera and as its board-mask
            // camera.
            cameraSize.cameraCached = cameraSize.cameraBoardMask = boardCamera;
            // The effects camera goes with the board camera; the cheat panel and the tutorials find it by its tag.
            var fxCamera = Build.Child(camera.transform, "GameCamera");
            fxCamera.tag = "GameCamera";
            cameraSize.cameraFX = fxCamera.AddComponent<Camera>();
            // The effects camera copies the board camera's size so their views match; with a
            // culling mask of 0 it draws no layer.
            cameraSize.cameraFX.orthographicSize = boardCamera.orthographicSize;
            cameraSize.cameraFX.cullingMask = 0;
            var orientation = camera.AddComponent<GM3GameCameraOrientationListener>();
            orientation.PortraitConfig = new GM3GameCameraConfig();
            // Portrait keeps the default config; landscape adds a margin of 2 and shifts the focus
            // down by one world unit.
            orientation.LandscapeConfig = new GM3GameCameraConfig { margin = 2f, focusOffset = new Vector3(0f, -1f, 0f) };
            var background = Build.Root("BackgroundCamera");
            var backgroundCamera = background.AddComponent<Camera>();
            // The background camera renders only the Default layer, into a texture sized to the
            // screen as it is when the scene is built.
            backgroundCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 0);
            backgroundCamera.cullingMask = 1 << LayerMask.NameToLayer("Default");
            orientation.BGCamera = background.AddComponent<GM3BackgroundCamera>();
            orientation.BGCamera.gameCamera = boardCamera;
            // The event system gets a DragCorrector, and so does the tile input below.
            Build.EventSystem().AddComponent<DragCorrector>();

            var controllers = Build.Root("ControllerManager");
            var manager = controllers.AddComponent<ControllerManager>();
            // Each controller is a child of ControllerManager named after its type; the fields
            // below are set by fetching controllers back with GetController.
            manager.controllers = new List<AbstractController>
            {
                Controller<TC_PossibleMatchesController>(controllers),
                Controller<TC_HintsController>(controllers),
                Controller<TC_BoardShuffleController>(controllers),
                Controller<MoveController>(controllers),
                Controller<EffectsController>(controllers),
                Controller<BoardCameraController>(controllers),
                Controller<PowerUpsController>(controllers),
                Controller<TC_FinalPartyController>(controllers),
                Controller<TC_BoostersController>(controllers),
            };
            var hints = manager.GetController<TC_HintsController>();
            // A hint appears after 10, using the HintEffect prefab; CellCode detects that effect
            // on a piece by its clone name.
            hints.timeToShowHint = 10f;
            hints.hintEffectPrefab = Resources.Load<GameObject>("Game/HintEffect");
            manager.GetController<TC_BoardShuffleController>().prefabEffectReshuffle = Resources.Load<GameObject>("Game/ReshuffleEffect");
            manager.GetController<PowerUpsController>().PowerUpsSet = PowerUpsSet.Instance;
            var finalParty = manager.GetController<TC_FinalPartyController>();
            finalParty.traveller = Resources.Load<GameObject>("Game/FinalPartyTraveller");
            finalParty.comboInitPos = Build.Child(controllers.transform, "ComboInitPos").transform;
            // The final party waits 0.3 between each destruction and each spawn, and spawns only
            // row and column blasters.
            finalParty.timeBetweenTilesDestruction = finalParty.timeBetweenSpawnedTilesDestruction = finalParty.timeBetweenTilesSpawning = 0.3f;
            finalParty.allowedTileTypesToSpawn = new List<TileType> { TileType.SPECIAL_ROW, TileType.SPECIAL_COLUMN };

            // The rules are tried in this order: the biggest group's special first, the plain blast last.
            var finder = Build.Root("MatchesFinder").AddComponent<ColorIslandMatchesFinder>();
            // By these minimums, an island of 6 misses the bomb rule's 7 but reaches the line
            // combo's 5, and an island of 3 reaches only the blast's 2.
            var bomb = Rule<MatchRuleIsland>(finder, "MatchRuleIsland", 7);
            bomb.specialTileTypeToSpawn = TileType.SPECIAL_BOMB;
            var line = Rule<MatchRuleIslandLineCombo>(finder, "MatchRuleIslandLineCombo", 5);
            line.specialTileForRow = TileType.SPECIAL_ROW;
            line.specialTileForColumn = TileType.SPECIAL_COLUMN;
            Rule<MatchRuleBase>(finder, "MatchRuleBlast", 2);
            // Assets.AddElements receives the finder and the manager once the three rules are in
            // place.
            Assets.AddElements(finder, manager);
            // Islands are the game's matches: the board starts with them, none is undone.
            Build.Root("MatchesUndoer").AddComponent<MatchesUndoer>().active = false;

            var input = Build.Root("TileInput");
            input.AddComponent<TapRecognizer>();
            input.AddComponent<DragRecognizer>();
            // Raycasts skip the BoardPiece layer that Assets puts every board piece on, so the
            // pieces' colliders do not catch them.
            input.AddComponent<ScreenRaycaster>().IgnoreLayerMask = 1 << LayerMask.NameToLayer("BoardPiece");
            input.AddComponent<TileSwitchInput>();
            input.AddComponent<DragCorrector>();

            var logicGo = Build.Root("Match3BoardGameLogic");
            logicGo.AddComponent<TC_BoardAnimations>();
            var logic = logicGo.AddComponent<Match3BoardGameLogic>();
            // The level loader sits on the same GameObject as the logic, and board visuals go
            // under its Board child.
            logic.levelLoader = logicGo.AddComponent<TC_LevelLoader>();
            logic.boardVisualContainer = Build.Child(logicGo.transform, "Board").transform;
            // The win's extra action is the FinalPartyWinExtraAction component of the prefab that
            // Assets registers under that path.
            logic.WinExtraActionToDo = Resources.Load<GameObject>("Game/FinalPartyWinExtraAction").GetComponent<WinExtraAction>();

            var coins = Build.Root("Match3CoinsSystem").AddComponent<Match3CoinsSystem>();
            // The coin effect is the Assets prefab that has a TextMesh child named Amount.
            coins.coinEffect = Resources.Load<GameObject>("Game/CoinEffect");
            var analytics = Build.Root("GameAnalytics");
            analytics.AddComponent<GameAnalytics>();
            analytics.AddComponent<GameFtueLogger>();
            // The core's sound events are played by the game's sound manager.
            Build.Root("SoundEventDispatcher").AddComponent<Pelmelio.Sounds.SoundEventDispatcher>().OnPostEvent = SoundManager.Instance.PlaySound;

            var ui = Build.Canvas(null, "GameUI-Canvas");
            // The UI camera draws only the UI layer, which is the layer the board camera leaves
            // out.
            Build.Child(ui.transform, "UICamera").AddComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("UI");
            // The HUD shows when the game runs (GameFSMStateRunning), once the game's systems are up.
            var gameUI = Build.Child(ui.transform, "GameUI", false);
            var moves = Build.Label(gameUI.transform, "Moves", null).gameObject;
            Build.Child(moves.transform, "AddMovesParticles", false).AddComponent<ParticleSystem>();
            moves.AddComponent<GameMovesLabel>();
            Build.Label(gameUI.transform, "Level", null).gameObject.AddComponent<GameLevelLabel>();
            var objective = Build.Child(gameUI.transform, "Objective");
            var freeFallCoins = objective.AddComponent<GameFreeFallCoins>();
            // The HUD's objective is built by Assets.Objectives with hud set to true, the only
            // call here that subscribes to tile destruction; the coins display is a sibling Coins
            // child with an Amount label.
            freeFallCoins.objectiveTargets = Assets.Objectives(objective.transform, true).gameObject;
            freeFallCoins.objectiveCoins = Build.Child(objective.transform, "Coins");
            freeFallCoins.coinsText = Build.Label(freeFallCoins.objectiveCoins.transform, "Amount", null);
            var pause = Build.Button(gameUI.transform, "BtnPause");
            Assets.PowerUpButton(gameUI.transform, PowerupType.Hammer);

            // LosePanel also builds the GameFSMStateLose, whose fields point into the panel, and
            // hands it back through stateLose.
            var losePanel = LosePanel(ui.transform, out var stateLose);
            var congratulations = CongratulationPanel(ui.transform);
            var objectiveCompleted = Panel(ui.transform, "ObjectiveCompletedPanel", "GAME_OBJECTIVE_COMPLETED");
            var skipFreeFall = Build.Button(ui.transform, "skipFreeFall", "GAME_SKIP");
            // Build.Button is given no active flag, so the skip button is deactivated after it is
            // built.
            skipFreeFall.SetActive(false);
            var reshuffle = Panel(ui.transform, "ReshufflePanel", "GAME_RESHUFFLE");
            var tutorials = Build.Child(ui.transform, "Tutorials", false);
            var highlight = Build.Child(tutorials.transform, "TutorialsHighlight");
            // Popups adds the popups' layer to the same canvas, after the panels.
            Popups(ui.transform);

            var fsmGo = Build.Root("GameFSM");
            var game = fsmGo.AddComponent<GameFSM>();
            // The running, win and quit states are created here; the lose state comes from
            // LosePanel with its panel fields already filled.
            game.stateRunning = new GameFSMStateRunning();
            game.stateWin = new GameFSMStateWin();
            game.stateLose = stateLose;
            game.stateQuit = new GameFSMStateQuit();
            game.gameUI = gameUI;
            game.pauseButton = pause;
            game.losePanel = losePanel;
            game.congratulationsPanel = congratulations;
            game.objectiveCompletedPanel = objectiveCompleted;
            game.skipFreeFallBtn = skipFreeFall;
            game.reshufflePanel = reshuffle;
            game.tutorialsHighlight = highlight;
            // LivesDestroyer sits on the FSM's own GameObject.
            game.livesDestroyer = fsmGo.AddComponent<LivesDestroyer>();

            // Tutorial receives the board camera, the canvas, the inactive HUD and the same
            // highlight the FSM holds.
            Tutorial(camera, ui, gameUI, highlight);
            // GameManager loads and starts the level in its Start, after the others have started.
            Build.Root("GameManager").AddComponent<GameManager>();
            // Activating the roots is the last step, so every field above is set before it.
            Build.ActivateRoots();
        }

        static T Controller<T>(GameObject manager) where T : AbstractController
        {
            // Each controller gets its own child GameObject under the manager, named after its
            // type, such as "TC_HintsController".
            return Build.Child(manager.transform, typeof(T).Name).AddComponent<T>();
        }

        static T Rule<T>(ColorIslandMatchesFinder finder, string name, int minTiles) where T : MatchRuleBase
        {
            var rule = Build.Child(finder.transform, name).AddComponent<T>();
            // MinTiles is the smallest island the rule accepts; rules join finder.rules in call
            // order, which is the order they are tried.
            rule.MinTiles = minTiles;
            finder.rules.Add(rule);
            return rule;
        }

        /// <summary>A panel shown by its "Show" clip, with a text.</summary>
        static GameObject Panel(Transform parent, string name, string textKey)
        {
            // Panels start inactive and carry a Show clip of length 1 for UIAnimations.
            var panel = Build.Child(parent, name, false);
            panel.AddComponent<UIAnimations>();
            Build.Clips(panel, ("Show", 1f));
            Build.Label(panel.transform, "Text", null, textKey);
            return panel;
        }

        static GameObject LosePanel(Transform parent, out GameFSMStateLose state)
        {
            var panel = Build.Child(parent, "LosePanel", false);
            panel.AddComponent<UIAnimations>();
            // Three clips: Show at 0.5, LivesInfo at 1 and ShowRetry at 1.
            Build.Clips(panel, ("Show", 0.5f), ("LivesInfo", 1f), ("ShowRetry", 1f));
            Assets.Objectives(panel.transform, false);
            // The character Image sits on its own Character child and is given to
            // GameLosePanelCharacters.
            panel.AddComponent<GameLosePanelCharacters>().character = Build.Child(panel.transform, "Character").AddComponent<Image>();
            // Both lives pivots, the lose reason label and the two buttons are built inside the
            // panel and stored in the state's fields together; the default reason text is
            // GAME_OUT_OF_MOVES.
            state = new GameFSMStateLose
            {
                losePanelInfiniteLivesPivot = Build.Child(panel.transform, "InfiniteLivesInfo"),
                losePanelNormalLivesPivot = Build.Child(panel.transform, "NormalLivesLivesInfo"),
                loseReasonText = Build.Label(panel.transform, "LoseReason", null, "GAME_OUT_OF_MOVES"),
                buttonClose = Build.Button(panel.transform, "ButtonClose", "BUTTON_CLOSE"),
                buttonContinue = Build.Button(panel.transform, "ButtonContinue"),
            };
            Build.Label(state.losePanelInfiniteLivesPivot.transform, "Text", null, "INFINITE_LIVES");
            Build.Label(state.losePanelNormalLivesPivot.transform, "Text", null, "GAME_LIFE_LOST");
            // The panel starts hidden, so the buttons' ids are set here rather than from their names at Start.
            state.buttonClose.GetComponent<UIButtonClick>().id = "ButtonClose";
            state.buttonContinue.GetComponent<UIButtonClick>().id = "ButtonContinue";
            // The continue button gets an Animator, a Cost label and a GAME_MORE_MOVES text.
            state.buttonContinue.AddComponent<Animator>();
            Build.Label(state.buttonContinue.transform, "Cost", null);
            Build.Label(state.buttonContinue.transform, "Text", null, "GAME_MORE_MOVES");
            return panel;
        }

        static GameObject CongratulationPanel(Transform parent)
        {
            var go = Build.Child(parent, "CongratulationPanel", false);
            go.AddComponent<UIAnimations>();
            // Two clips: Show at 1 and ExtraAnim at 0.5.
            Build.Clips(go, ("Show", 1f), ("ExtraAnim", 0.5f));
            Build.Label(go.transform, "Title", null, "GAME_WELL_DONE");
            var panel = go.AddComponent<GameCongratulationPanel>();
            var reward = Build.Child(go.transform, "Reward");
            // The reward's coin count is a CoinsLabel on the RewardCoins label, with the CoinsIcon
            // as a sibling.
            panel.goCoinsLabel = Build.Label(reward.transform, "RewardCoins", null).gameObject.AddComponent<CoinsLabel>();
            panel.goCoinsIcon = Build.Child(reward.transform, "CoinsIcon");
            var coins = Build.Child(go.transform, "Coins").AddComponent<UICoins>();
            coins.text = Build.Label(coins.transform, "Amount", null);
            coins.icon = Build.Child(coins.transform, "Icon");
            // Coins flying to the counter use the FlyingCoin prefab, which has a RectTransform, an
            // Image and a FlyingObject.
            coins.effectCoin = Resources.Load<GameObject>("Game/FlyingCoin");
            panel.goUICoins = coins;
            var stars = Build.Child(go.transform, "Stars").AddComponent<UIStars>();
            stars.text = Build.Label(stars.transform, "Amount", null);
            stars.icon = Build.Child(stars.transform, "Icon");
            panel.goUIStars = stars;
            panel.starRewardPivot = Build.Child(go.transform, "StarReward");
            // The star that moves is a child of the star reward pivot.
            panel.starToMove = Build.Child(panel.starRewardPivot.transform, "Star");
            panel.keyRewardPivot = Build.Child(go.transform, "KeyReward");
            panel.keyRewardPivot.AddComponent<Animator>();
            panel.starParticleEffect = Resources.Load<GameObject>("Game/StarEffect");
            Build.Button(go.transform, "close", "BUTTON_CLOSE");
            return go;
        }

        /// <summary>The board as rows of cells, for the screen print: see CellCode; a cell under honey has "~" before its code.</summary>
        public static void PrintBoard(TextWriter output)
        {
            // Prints nothing when there is no valid logic instance or no current board data.
            if (!Match3BoardGameLogic.IsInstanceValid || Match3BoardGameLogic.Instance.CurrentBoardData == null) return;
            var board = Match3BoardGameLogic.Instance.CurrentBoardData;
            // A board moved off the camera's view (as the win does) is not on screen.
            var corner = Camera.main.WorldToViewportPoint(board.transform.position);
            if (!board.gameObject.activeInHierarchy || corner.x < 0f || corner.x > 1f) return;
            output.WriteLine("board:");
            // Each row starts with two spaces, and each cell adds a marker character and its code:
            // a red tile, a blue tile under honey and a hole give "   R~B #".
            for (int row = 0; row < board.NumRows; row++)
            {
                var line = new StringBuilder("  ");
                for (int col = 0; col < board.NumColumns; col++)
                {
                    // A cell counts as honey only while its piece is a TC_HoneyBoardPiece in the
                    // Honey state.
                    var honey = board[row, col] is TC_HoneyBoardPiece piece && piece.currentState == TC_HoneyBoardPiece.HoneyBoardPieceState.Honey;
                    line.Append(honey ? '~' : ' ').Append(CellCode(board[row, col]));
                }
                output.WriteLine(line.ToString());
            }
            // Borders are counted across the whole scene, and the line is printed only when there
            // is at least one.
            var borders = Object.FindObjectsOfType<Pelmelio.Core.BoardElement.Match3ElementBorder>();
            if (borders.Length > 0) output.WriteLine("borders: " + borders.Length);
        }

        /// <summary>
        /// A plain tile by its colour's initial (R, B, G, Y, P, O, W); the row and column blasters
        /// "-" and "|", the bomb "*", the colour bomb "@", the objective destroyer "^", the drop tile "!",
        /// the bottle "%", the crate "=", the accumulator "$", a blocker its layers left; an empty cell "."; a
        /// hole "#". A tile the hint is pointing at is in lower case.
        /// </summary>
        static string CellCode(Pelmelio.Core.BoardElement.Match3BoardPiece piece)
        {
            // A missing or empty piece prints as a hole, and a piece with no tile prints as an
            // empty cell.
            if (piece == null || piece.IsEmpty) return "#";
            var tile = piece.Tile;
            if (tile == null) return ".";
            switch (tile.TileType)
            {
                case TileType.NORMAL:
                    // The code is the first letter of the colour's enum name: Red gives "R", or
                    // "r" when a hint is on the tile.
                    var code = tile.TileColor.ToString().Substring(0, 1);
                    // Instantiate names a copy after its prefab with "(Clone)" appended, so this
                    // looks for a HintEffect copy that is a direct child of the piece.
                    return piece.transform.Find("HintEffect(Clone)") != null ? code.ToLowerInvariant() : code;
                case TileType.SPECIAL_ROW: return "-";
                case TileType.SPECIAL_COLUMN: return "|";
                case TileType.SPECIAL_BOMB: return "*";
                case TileType.SPECIAL_BOMB_COLOR: return "@";
                case TileType.SPECIAL_AIRPLANE: return "^";
                case TileType.RESCUE_1: return "!";
                case TileType.WINE_BOTTLE: return "%";
                case TileType.WINE_BOX: return "=";
                case TileType.COLOR_ACCUMULATOR: return "$";
                // Any other tile type prints its Health, so a blocker with 2 layers left prints
                // "2".
                default: return tile.Health.ToString();
            }
        }
    }
}
