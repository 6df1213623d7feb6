/*
 * Tests that levels survive a JSON round trip, that each component gets its serializer, that
 * records keep only what differs from their prefab, that editor properties write back into
 * records, and that the Debug scene and the popups do what their code says. The Engine fixture
 * boots the game once, collects the host's log lines, and hands out boards by loading the Game
 * scene, so every test that needs a board reloads the scene first. Engine.Save turns the LevelData
 * above a board into text, so round trips are checked by comparing strings. The Debug-scene test
 * drives its own GameSession instead of the shared fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The engine stand-in's state is static, so the in-process tests share one booted game and
    /// run one at a time.
    /// </summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<Engine> { }

    /// <summary>
    /// Shared by every test in the "Engine" collection: built once, before the first of them runs.
    /// </summary>
    public sealed class Engine
    {
        /// <summary>
        /// Receives every line the host writes, through the callback set in the constructor; the
        /// popup test looks in it for the line the day-end popup's link writes.
        /// </summary>
        public readonly List<string> Log = new List<string>();

        public Engine()
        {
            // Set before Boot, so lines written while booting are collected too.
            Host.SetLogOutput(line => { lock (Log) Log.Add(line); });
            // A fresh data folder from GameRun.NewDataFolder, so no saved progress from another
            // run changes what loads.
            Start.Program.Boot(GameRun.NewDataFolder(), 0, false, "Game");
        }

        /// <summary>Loads the Game scene at the next level (Level_1), or at a level placed in it, and lets its board set up.</summary>
        public BoardData Game(Func<GameObject> placeLevel = null)
        {
            // Loading the scene again discards the previous test's board, so each call starts from
            // a clean level.
            SceneManager.LoadScene("Game");
            // One frame lets the scene's objects come into being, so the logic object below can be
            // found before a level is placed under it.
            Host.Frame();
            // The placed level goes under the board logic's transform without keeping its world
            // position, so it takes the place the scene's own level would have.
            if (placeLevel != null) placeLevel().transform.SetParent(Object.FindObjectOfType<Match3BoardGameLogic>().transform, false);
            // Setting up the board takes time; the board data is read only after this wait.
            Host.Wait(1.5f);
            return Object.FindObjectOfType<Match3BoardGameLogic>().CurrentBoardData;
        }

        /// <summary>
        /// Looks up the LevelData on the board or above it, so the whole level is saved, not just
        /// the board.
        /// </summary>
        public static string Save(BoardData board) =>
            LevelGameObjectSerializer.SerializeLevelDataToStringText(board.GetComponentInParent<LevelData>());
    }

    [Collection("Engine")]
    public class SerializationTests
    {
        readonly Engine engine;
        public SerializationTests(Engine engine) { this.engine = engine; }

        [Fact]
        public void ALevelSavedToJsonLoadsAgainIntoTheSameBoard()
        {
            // The board of the next level, Level_1, whose numbers the asserts below check.
            var board = engine.Game();
            // What a developer adds in the editor: a board controller, and a tile property on a cell's spawn rule.
            var controller = new GameObject("TestBoardController").AddComponent<TestBoardController>();
            // The controller sits under a "BoardControllers" object under the board; later lookups
            // use GetComponentInChildren, so they find it at any depth.
            controller.transform.SetParent(new GameObject("BoardControllers").transform);
            controller.transform.parent.SetParent(board.transform);
            controller.testInt = 9;
            controller.coords = new[] { new Vector2(1, 2) };
            // Level_1's tile at [3,3] shows a single property, flyToObjective, set to True; this
            // is checked before the test flips it.
            var properties = RuleEntryPropertiesProvider.GetProperties(board[3, 3].Tile);
            Assert.Equal("flyToObjective=True", string.Join(",", properties.Select(p => p.name + "=" + p.BoolValue)));
            // Stored on the first entry of that cell's initial spawn rule only, so after loading,
            // [3,3] has false and its neighbour [3,4] keeps true.
            properties[0].BoolValue = false;
            board[3, 3].initialTileSpawnRule.ruleEntries[0].propertiesData = new Pelmelio.Core.Data.PropertiesData { properties = properties };

            var saved = Engine.Save(board);
            // The saved text is placed into a newly loaded Game scene, so the loaded board has
            // been set up like any other board.
            var loaded = engine.Game(() => LevelGameObjectSerializer.DeserializeLevelDataToGameObjectFromStringText(saved));

            // Save, load, save again must give the same text, so nothing is lost or reordered
            // along the way.
            Assert.Equal(saved, Engine.Save(loaded));
            // Each of the 8 columns must spawn tiles in row 0 and not in row 1, so spawning sits
            // on the top row only.
            Assert.Equal(8, Enumerable.Range(0, 8).Count(col => loaded[0, col].IsTileSpawner && !loaded[1, col].IsTileSpawner));
            Assert.All(Enumerable.Range(0, 5), col => Assert.Equal(TileColorType.Red, loaded[7, col].Tile.TileColor));
            var goal = (DestroyTileWinCondition)loaded.WinCondition;
            // The tuples compare as one: destroy 15 red tiles, with 20 moves.
            Assert.Equal((15, TileColorType.Red, 20f), (goal.MinTiles, goal.TileColor, ((MoveLoseCondition)loaded.LoseCondition).MaxMoves));
            Assert.Null(loaded.GetComponent<BorderManager>());
            var loadedController = loaded.GetComponentInChildren<TestBoardController>();
            Assert.Equal((9, new Vector2(1, 2)), (loadedController.testInt, loadedController.coords.Single()));
            Assert.False(((TC_DefaultTile)loaded[3, 3].Tile).flyToObjective);
            Assert.True(((TC_DefaultTile)loaded[3, 4].Tile).flyToObjective);

            // Every level of the game, saved after it has run, loads again into what it saved, its board's
            // controllers in their saved order.
            string RoundTrip(string json) => Engine.Save(engine.Game(() => LevelGameObjectSerializer.DeserializeLevelDataToGameObjectFromStringText(json)));
            // Each file in the test output's Resources/Levels folder.
            foreach (var file in System.IO.Directory.GetFiles(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Levels")))
            {
                // The file's own text is never compared; a first round trip gives the level as
                // saved after a run, and the second must give back exactly that.
                var level = RoundTrip(System.IO.File.ReadAllText(file));
                Assert.Equal(level, RoundTrip(level));
            }
        }

        [Fact]
        public void TheSerializerIsTheOneWhoseAttributeNamesTheNearestType()
        {
            var board = engine.Game();
            // IsType checks the exact type: the win condition gets DestroyTileWinConditionSO,
            // while the moves lose condition gets the abstract AbstractLoseConditionSO itself.
            Assert.IsType<DestroyTileWinConditionSO>(Serializer.Serialize(board.WinCondition));
            Assert.IsType<AbstractLoseConditionSO>(Serializer.Serialize(board.LoseCondition));
            Assert.IsType<BoardPieceSO>(Serializer.Serialize(board[0, 0]));
            Assert.IsType<DefaultTileSO>(Serializer.Serialize(board[0, 0].Tile));
            // TestBoardControllerSO carries no attribute, so the base controllers' serializer is taken.
            Assert.IsType<BoardControllerSO>(Serializer.Serialize(new GameObject().AddComponent<TestBoardController>()));
            // A plain GameObject gets no serializer, and the call returns null.
            Assert.Null(Serializer.Serialize(board.gameObject));
        }

        [Fact]
        public void ExtraParamsHoldWhatDiffersFromThePrefabAndMergeBack()
        {
            var board = engine.Game();
            // The prefab is taken by its id from the board's set of lose conditions.
            var prefab = board.LoseConditionsSet.GetPrefab("TC_MoveLoseCondition").GetComponent<MoveLoseCondition>();
            var record = Serializer.SerializeComparingWithPrefab<AbstractLoseConditionSO>(board.LoseCondition, prefab);
            Assert.Equal(("Moves", "TC_MoveLoseCondition"), (record.name, record.id));
            // Only MaxMoves and MovesLeft differ from the prefab, both 20; CheckMoves is left out
            // because it equals the prefab's.
            Assert.Equal("MaxMoves=20,MovesLeft=20", string.Join(",", record.extraParams.Select(p => p.Key + "=" + p.Value)));
            // With nothing differing, extraParams is null, not an empty list.
            Assert.Null(Serializer.SerializeComparingWithPrefab<AbstractLoseConditionSO>(prefab, prefab).extraParams);
            // A tile serialized with its set is compared with its prefab there, so a plain tile holds no extra params.
            Assert.Null(Serializer.SerializeWithDataSet<DefaultTileSO>(board[3, 3].Tile, board.TileSet).extraParams);

            // Deserializing into a copy of the prefab applies the saved name and extra params;
            // CheckMoves keeps the prefab's value.
            var copy = Object.Instantiate(prefab);
            record.Deserialize(copy);
            Assert.Equal(("Moves", 20f, 20, prefab.CheckMoves), (copy.name, copy.MaxMoves, copy.MovesLeft, copy.CheckMoves));
            // Objects whose params differ in name give no diff at all.
            Assert.Null(GameObjectMerger.GetDiff(board.LoseCondition, board.WinCondition));
        }

        [Fact]
        public void EditorPropertiesChangeTheLevelsRecords()
        {
            var board = engine.Game();
            var goal = Serializer.Serialize<AbstractWinConditionSO>(board.WinCondition);
            var properties = goal.GetEditorProperties();
            // The change takes three steps: edit the property, write the properties back into the
            // record with SetFromEditorProperties, then Deserialize the record onto the component.
            // The record alone leaves the board as it was.
            LevelGameObjectSerializer.GetPropertyByName(properties, "minTiles").RawValue = 10;
            goal.SetFromEditorProperties(properties);
            goal.Deserialize(board.WinCondition);
            Assert.Equal(10, ((DestroyTileWinCondition)board.WinCondition).MinTiles);

            var moves = Serializer.Serialize<AbstractLoseConditionSO>(board.LoseCondition);
            properties = moves.GetEditorProperties();
            // The extra params appear under the "Extra" group in this order, which is why
            // properties[0] below is MaxMoves.
            Assert.Equal("Extra/MaxMoves FLOAT, Extra/CheckMoves BOOL, Extra/MovesLeft INTEGER", string.Join(", ", properties.Select(p => p.Group + "/" + p.Name + " " + p.ValueType)));
            properties[0].RawValue = 30f;
            moves.SetFromEditorProperties(properties);
            moves.Deserialize(board.LoseCondition);
            Assert.Equal(30f, ((MoveLoseCondition)board.LoseCondition).MaxMoves);

            var piece = Serializer.Serialize<BoardPieceSO>(board[2, 2]);
            properties = piece.GetEditorProperties();
            LevelGameObjectSerializer.GetPropertyByName(properties, "allowTileFalling").RawValue = false;
            piece.SetFromEditorProperties(properties);
            // The piece record is never deserialized, so the check goes through its Json.NET text:
            // allowTileFalling is stored under the short key "tf".
            Assert.Contains("\"tf\":false", Newtonsoft.Json.JsonConvert.SerializeObject(piece));
        }

        [Fact]
        public void TheDebugComponentsDoWhatTheirCodeSays()
        {
            // A session with no savegame, started in the Debug scene.
            using var game = new GameSession(null, "Debug");
            var screen = game.Do("wait 2");
            Assert.Contains("\"right\"", screen);
            Assert.Contains("{\"testEnum\":1}", screen);
            // Checks the text the Debug scene's test component writes for testEnum.
            Assert.Contains("testEnum=1. type = System.Int64", screen);
            Assert.Contains("Pelmelio.Serialization.DestroyTileWinConditionSO", screen);
            // At least a piece and a tile for each of the board's 64 cells.
            Assert.InRange(GameSession.Number(screen, "Board gameobjects"), 128, 1000);

            // The Y and N keys: afterwards 19 moves are left and an "Error: moved" line shows.
            screen = game.Do("key Y;key N;wait 2");
            Assert.Equal(19, GameSession.Number(screen, "Moves"));
            Assert.Contains("-- Movements left: 19", screen);
            Assert.Contains("Error: moved", screen);
            // The blue tiles' view is TestPieceView: a blast of them is its hit, which it logs.
            screen = game.TapIsland(screen, 'B');
            Assert.Contains("Error: hit ", screen);

            // At most 10 taps on red groups, stopping as soon as the win text shows.
            for (int n = 0; n < 10 && !screen.Contains("YOU WIN!!!"); n++) screen = game.TapIsland(screen, 'R');
            Assert.Contains("YOU WIN!!!", GameRun.LastScreen(screen));
        }

        [Fact]
        public void ThePopupsOpenFromTheirShowAndTheirButtonsDoWhatTheirCodeSays()
        {
            var board = engine.Game();
            var calls = new List<string>();
            Action Call(string name) => () => calls.Add(name);
            // Shows a popup, waits half a second, notes the names of the open popups, presses the
            // button if one is given (a non-null result from Host.Click fails the test), then
            // waits.
            string Open(Action show, string button = null, float wait = 0.5f)
            {
                show();
                Host.Wait(0.5f);
                var open = string.Join(",", Object.FindObjectsOfType<Popup>().Select(p => p.name));
                if (button != null) Assert.Null(Host.Click(button));
                Host.Wait(wait);
                return open;
            }

            Assert.Equal("WinPopup", Open(() => WinPopup.Show(Call("win closed")), "close"));
            Open(() => LosePopup.Show(Call("retry"), Call("quit"), Call("lose closed")), "retry");
            Open(() => LosePopup.Show(Call("retry"), Call("quit"), Call("lose closed")), "quit");
            Open(() => LosePopup.Show(Call("retry"), Call("quit"), Call("lose closed")), "btnClose");
            // No button is pressed: within the 3-second wait this popup closes by itself and calls
            // its callback, which is how "life lost closed" gets into the list; the objective
            // popup does the same within 2 seconds.
            Assert.Equal("LiveLostPopup", Open(() => LiveLostPopup.Show(Call("life lost closed")), wait: 3f));
            Assert.Equal("ObjectivePopup", Open(() => ObjectivePopup.Show(Call("objective closed")), wait: 2f));
            Assert.Equal("BoosterPopup", Open(() => BoosterPopup.Show(2, Call("booster closed"))));
            // With the booster popup open, some Text on screen must read "Unlocks on level 999".
            Assert.Contains("Unlocks on level 999", Object.FindObjectsOfType<Text>().Select(t => t.text));
            Host.Click("close");
            Host.Wait(0.5f);
            Open(() => DayEndPopup.Show(Call("day end closed")), "link");
            // Contains on a list matches whole entries, so the log must hold a line exactly "url:
            // ".
            Assert.Contains("url: ", engine.Log);
            Host.Click("close");
            Host.Wait(0.5f);

            var savegame = ToscanaBlackboard.Instance.savegame;
            savegame.coins = 100;
            // With 100 coins, accept opens the StorePopup on top of the offer instead of taking
            // the offer.
            Assert.Equal("LoseOfferPopup", Open(() => LoseOfferPopup.Show(Call("accepted"), Call("declined")), "accept", 1f));
            Assert.Contains("StorePopup", Object.FindObjectsOfType<Popup>().Select(p => p.name));
            Host.Click("close");
            Host.Wait(1f);
            savegame.coins = 1000;
            // With 1000 coins, the same accept takes 900 coins, leaving 100, and sets the board's
            // moves left to 25.
            Host.Click("accept");
            Host.Wait(0.5f);
            Assert.Equal((100, 25), (savegame.coins, ((MoveLoseCondition)board.LoseCondition).MovesLeft));
            // Closing the offer through btnClose calls its declined callback.
            Open(() => LoseOfferPopup.Show(Call("accepted"), Call("declined")), "btnClose");
            Assert.Equal("win closed,retry,quit,lose closed,life lost closed,objective closed,booster closed,day end closed,accepted,declined", string.Join(",", calls));
            // Every popup opened above has closed again.
            Assert.Empty(Object.FindObjectsOfType<Popup>());
        }
    }
}
