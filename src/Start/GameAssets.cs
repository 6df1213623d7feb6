/*
 * Registers factories for the Game scene's resources. Each factory is a delegate paired with a
 * load path, and it builds the asset in code. RegisterGame is the entry point. The Set helper
 * wraps prefab transforms into named configuration sets, and BoardTemplate later fetches those
 * sets back by the same names through DataController. Tiles, effects and board pieces are bare
 * GameObjects given components and tuned fields. Popups and objective widgets are put together
 * with the shared Build helpers. Level paths up to 100 with no file are filled by cycling through
 * the level files that do exist.
 */
using System.Linq;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Types;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The Game scene's assets: the match-3 framework's configuration (move definition, sets of
    /// tiles, board pieces, goals and move limits, the board template) and the Game popups.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>
        /// Folder under which every configuration set is registered; the set's own name is
        /// appended, as in Sets + "Tiles".
        /// </summary>
        const string Sets = "GM3Framework/Configuration/Sets/";

        /// <summary>
        /// The five plain tile colours, in the order their tiles go into the tile set; CellCode in
        /// the Game scene prints each by its first letter.
        /// </summary>
        static readonly TileColorType[] colors = { TileColorType.Red, TileColorType.Blue, TileColorType.Green, TileColorType.Yellow, TileColorType.Purple };

        static void RegisterGame()
        {
            // Falls follow the linear curve from (0,0) to (1,1), which maps the elapsed fraction
            // to the distance one to one, with an acceleration fall time of 0.3.
            Host.RegisterResource("GM3Framework/Configuration/DefaultMoveDefinition", () =>
            {
                var move = ScriptableObject.CreateInstance<MoveDefinition>();
                move.fallCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                move.accelerationFallTime = 0.3f;
                return move;
            });
            // The tile set lists the five plain tiles first, then the row blaster, the column
            // blaster and the bomb, then whatever ElementTiles returns; Concat and ToArray keep
            // that order.
            Host.RegisterResource(Sets + "Tiles", () => Set<TileSet>("Tiles", colors.Select(PlainTile)
                .Concat(new[] { LineTile("TileRow", TileType.SPECIAL_ROW), LineTile("TileColumn", TileType.SPECIAL_COLUMN), BombTile() }).Concat(ElementTiles()).ToArray()));
            Host.RegisterResource(Sets + "BoardPieces", () => Set<BoardPieceSet>("BoardPieces", new[] { BoardPiece() }.Concat(ElementPieces()).ToArray()));
            // Each condition set starts with one generic condition (destroying tiles to win, the
            // move count to lose) and appends the element conditions after it.
            Host.RegisterResource(Sets + "WinConditions", () => Set<WinConditionSet>("WinConditions",
                new[] { new GameObject("TC_DestroyTileWinCondition", typeof(TC_DestroyTileWinCondition)).transform }.Concat(ElementWinConditions()).ToArray()));
            Host.RegisterResource(Sets + "LoseConditions", () => Set<LoseConditionSet>("LoseConditions",
                new[] { new GameObject("TC_MoveLoseCondition", typeof(TC_MoveLoseCondition)).transform }.Concat(ElementLoseConditions()).ToArray()));
            Host.RegisterResource(Sets + "Borders", () => Set<BorderSet>("Borders", BorderPrefabs()));
            Host.RegisterResource(Sets + "PowerUps", () => Set<PowerUpSet>("PowerUps", LegacyPowerUps()));
            // BoardTemplate is passed as the factory itself; it reads back the sets registered
            // above by their names.
            Host.RegisterResource("GM3Framework/Configuration/BoardTemplates/DefaultBoardTemplate", BoardTemplate);
            Host.RegisterResource("Game/ObjectiveDisplayerItem", ObjectiveDisplayerItem);
            Host.RegisterResource("Game/ReshuffleEffect", () => new GameObject("ReshuffleEffect", typeof(ParticleSystem)));
            Host.RegisterResource("Game/HintEffect", () => new GameObject("HintEffect", typeof(SpriteRenderer)));
            Host.RegisterResource("Game/FinalPartyWinExtraAction", () => new GameObject("FinalPartyWinExtraAction", typeof(FinalPartyWinExtraAction)));
            Host.RegisterResource("Game/FinalPartyTraveller", () => new GameObject("FinalPartyTraveller", typeof(SpriteRenderer), typeof(FinalPartySpawnComboTraveller)));
            Host.RegisterResource("Game/CoinEffect", () =>
            {
                var go = new GameObject("CoinEffect");
                new GameObject("Amount", typeof(TextMesh)).transform.SetParent(go.transform, false);
                return go;
            });
            Host.RegisterResource("Game/FlyingCoin", () => new GameObject("FlyingCoin", typeof(RectTransform), typeof(Image), typeof(FlyingObject)));
            Host.RegisterResource("Game/StarEffect", () => new GameObject("StarEffect", typeof(RectTransform)));
            Host.RegisterResource("Popups/Game/PausePopup", PausePopup);
            Host.RegisterResource("Popups/Game/LevelExitConfirmPopup", LevelExitConfirmPopup);
            // The game's levels run to 100 (the end-content challenge draws from them) but only the first ones have
            // files here: each Level_N up to 100 with no file is the level file at N's place in their cycle (with
            // files 1 to 12, Level_13 is Level_1, Level_15 is Level_3).
            var files = Enumerable.Range(1, 100).Where(n => Resources.Load<TextAsset>("Levels/Level_" + n) != null).ToList();
            // Except leaves the numbers with no file. For each, (n - 1) % files.Count indexes the
            // list of existing files rather than their numbers: with files 1 to 12, Level_14 takes
            // index 13 % 12 = 1, which is Level_2.
            foreach (var n in Enumerable.Range(1, 100).Except(files))
            {
                // file is declared inside the loop, so each lambda captures its own path; each
                // load wraps a fresh TextAsset around that file's text.
                var file = "Levels/Level_" + files[(n - 1) % files.Count];
                Host.RegisterResource("Levels/Level_" + n, () => new TextAsset(Resources.Load<TextAsset>(file).text));
            }
        }

        /// <summary>
        /// Wraps prefab transforms in a new ScriptableObject set; the names that BoardTemplate's
        /// GetConfigSet calls ask for are the names given here.
        /// </summary>
        static T Set<T>(string name, params Transform[] prefabs) where T : BaseSet
        {
            var set = ScriptableObject.CreateInstance<T>();
            set.name = name;
            set.prefabs = prefabs;
            return set;
        }

        static Transform PlainTile(TileColorType color)
        {
            // Plain tiles are named from their colour's enum name, so Red gives "TileRed".
            var tile = Element<TC_DefaultTile, TC_TileView>("Tile" + color, TileType.NORMAL, color);
            return tile.transform;
        }

        /// <summary>The row or column blaster with its two line effects.</summary>
        static Transform LineTile(string name, TileType type)
        {
            var tile = Element<TC_DirectionalDestroyTile, TC_TileView>(name, type);
            tile.RowEffectPrefab = LineEffect("RowEffect", true);
            tile.ColumnEffectPrefab = LineEffect("ColumnEffect", false);
            // The tile's own destroy effect reuses the row effect, so both fields refer to one
            // GameObject.
            tile.destroyEffectPrefab = tile.RowEffectPrefab;
            return tile.transform;
        }

        static GameObject LineEffect(string name, bool row)
        {
            var go = new GameObject(name);
            var effect = go.AddComponent<TC_DirectionalDestroyElementEffect>();
            // destroyRow picks the line the effect clears: true for the row effect, false for the
            // column one; it starts after 0.1 and destroys the line's elements 0.05 apart.
            effect.destroyRow = row;
            effect.delayBetweenDestroyAffectedElements = 0.05f;
            effect.timeToStartDestroyAffectedElements = 0.1f;
            return go;
        }

        static Transform BombTile()
        {
            var tile = Element<TC_BombTile, TC_TileView>("TileBomb", TileType.SPECIAL_BOMB);
            // The bomb reaches a radius of 1 around its cell, and its effect starts destroying
            // after 0.1.
            tile.expansiveRadiusArea = 1;
            var effect = new GameObject("BombEffect").AddComponent<TC_BombDestoyEffect>();
            effect.timeToStartDestroyAffectedElements = 0.1f;
            tile.destroyEffectPrefab = effect.gameObject;
            return tile.transform;
        }

        static Transform BoardPiece()
        {
            var go = new GameObject("Piece");
            // The BoardPiece layer is the one the tile input's ScreenRaycaster ignores in the Game
            // scene, so the pieces' box colliders do not catch those raycasts.
            go.layer = LayerMask.NameToLayer("BoardPiece");
            go.AddComponent<BoxCollider>();
            go.AddComponent<TC_DefaultBoardPiece>();
            return go.transform;
        }

        static Object BoardTemplate()
        {
            var go = new GameObject("DefaultBoardTemplate", typeof(BoardData), typeof(Match3BoardRenderer), typeof(BoardDataProvider), typeof(PowerUpProvider));
            var board = go.GetComponent<BoardData>();
            board.TileSet = DataController.GetConfigSet<TileSet>("Tiles");
            board.BoardPieceSet = DataController.GetConfigSet<BoardPieceSet>("BoardPieces");
            board.WinConditionsSet = DataController.GetConfigSet<WinConditionSet>("WinConditions");
            board.LoseConditionsSet = DataController.GetConfigSet<LoseConditionSet>("LoseConditions");
            board.BorderSet = DataController.GetConfigSet<BorderSet>("Borders");
            board.PowerUpSet = DataController.GetConfigSet<PowerUpSet>("PowerUps");
            // The provider gets the BasicPowerUp component of each prefab in the power-up set, in
            // the set's order.
            go.GetComponent<PowerUpProvider>().PowerUpsAvailables = board.PowerUpSet.prefabs.Select(p => p.GetComponent<BasicPowerUp>()).ToList();
            return go;
        }

        static GameObject PausePopup()
        {
            var popup = Popup<GamePausePopup>("PausePopup", "PAUSE", "retry", "exit", "close");
            // The sound and music toggles each get a "Check" child holding a SOUND_OFF label.
            popup.sfxButton = PopupButton(popup.transform, "toggleFX", "BUTTON_SFX").GetComponent<PopupButton>();
            Build.Label(Build.Child(popup.sfxButton.transform, "Check").transform, "Text", null, "SOUND_OFF");
            popup.musicButton = PopupButton(popup.transform, "toggleMusic", "BUTTON_MUSIC").GetComponent<PopupButton>();
            Build.Label(Build.Child(popup.musicButton.transform, "Check").transform, "Text", null, "SOUND_OFF");
            return popup.gameObject;
        }

        static GameObject LevelExitConfirmPopup()
        {
            // Popup gets no title key here; a Title label is built separately and stored in
            // titleLabel.
            var popup = Popup<LevelExitConfirmPopup>("LevelExitConfirmPopup", null, "continue", "exit");
            popup.titleLabel = Build.Label(popup.transform, "Title", null);
            // These goal slots do not listen for tile destruction, unlike the HUD's.
            Objectives(popup.transform, false);
            return popup.gameObject;
        }

        /// <summary>An ObjectiveDisplayer with a slot for each goal of a combined goal (three at most).</summary>
        public static ObjectiveDisplayer Objectives(Transform parent, bool hud)
        {
            var go = Build.Child(parent, "Objectives");
            // Three empty children, Slot0 to Slot2, are created before the displayer is added.
            for (int i = 0; i < 3; i++) Build.Child(go.transform, "Slot" + i);
            var displayer = go.AddComponent<ObjectiveDisplayer>();
            // Only the Game scene's HUD passes hud as true; the lose panel and the exit popup pass
            // false.
            displayer.subscribeToTileDestruction = hud;
            displayer.flyCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // The item prefab is the one ObjectiveDisplayerItem builds, registered under
            // Game/ObjectiveDisplayerItem in RegisterGame.
            displayer.objectiveDisplayerItemPrefab = Resources.Load<GameObject>("Game/ObjectiveDisplayerItem");
            return displayer;
        }

        /// <summary>A goal's slot content: its icon, check mark and count.</summary>
        static GameObject ObjectiveDisplayerItem()
        {
            var item = new GameObject("ObjectiveDisplayerItem");
            // RectTransform replaces the plain Transform, making the item a UI element before its
            // Image and label children are added.
            item.AddComponent<RectTransform>();
            item.AddComponent<ObjectiveDisplayerItem>();
            Build.Child(item.transform, "Icon").AddComponent<Image>();
            Build.Child(item.transform, "Check").AddComponent<Image>();
            Build.Label(item.transform, "Count", null);
            return item;
        }
    }
}
