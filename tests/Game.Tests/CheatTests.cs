/*
 * Runs the game through GameRun.Play, which takes a semicolon-separated script (wait, click, type,
 * option, tap, drag, resize, screen), a data folder or null, and command-line flags, then returns
 * the printed output. The assertions read analytics lines, Wwise lines and screen dumps from that
 * output. Tests that pass the same data folder to several runs check what the game keeps between
 * them. Some tests call game classes directly instead: the cheat actions, LocalizationManager and
 * the orientation and drag recognizers. The "Engine" collection keeps these tests from running in
 * parallel with others in it, since they share the engine's static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The debug build's cheats, the automated play-through, and the game-wide parts: analytics,
    /// sound, language and screen orientation.
    /// </summary>
    [Collection("Engine")]
    public class CheatTests
    {
        /// <summary>
        /// The output is split at each echoed "&gt; screen" command, and the text before the first
        /// one is dropped, so screens[0] holds the dump from the first screen command. Three screen
        /// commands give three entries.
        /// </summary>
        static string[] Screens(string output) => output.Split("> screen").Skip(1).Select(GameRun.LastScreen).ToArray();

        [Fact]
        public void TheDebugPanelHoldsEachScenesOptionsOnlyInADebugBuild()
        {
            // In the Game scene, reading an option prints its value. Setting IsBoardStable is
            // refused because it is read-only, and WinLevel runs a win.
            var game = GameRun.Play("wait 2;option Coins 500;option IsBoardStable;option IsBoardStable true;option WinLevel;wait 1", null, "--debug", "--scene", "Game");
            Assert.Contains("Coins = 500", game);
            Assert.Contains("IsBoardStable = True", game);
            Assert.Contains("IsBoardStable is read-only", game);
            Assert.Contains("We actually win", game);
            // The Map's panel has its own options: CurrentNode is there, but the Game scene's
            // WinLevel is not.
            var map = GameRun.Play("wait 2;option CurrentNode;option WinLevel", null, "--debug", "--scene", "Map");
            Assert.Contains("CurrentNode = 0", map);
            Assert.Contains("no option named WinLevel", map);
            // Without --debug, the option command finds no panel, and the screen dump has no
            // cheats button.
            var release = GameRun.Play("wait 2;option Coins 500;screen", null, "--scene", "Map");
            Assert.Contains("the debug panel is not initialised", release);
            Assert.DoesNotContain("OpenCheats", GameRun.LastScreen(release));
        }

        [Fact]
        public void TheCheatsPopupAppliesEveryRowWithTheNodeAndLanguageSelectors()
        {
            var data = GameRun.NewDataFolder();
            // The coins row is typed first. The node selector's sub-popup gets Day 1 and Nodes 2
            // and is closed, then the language list opens. The three dumps show that list, then
            // the popup holding the chosen "1_2" and Spanish, and then Home in Spanish after
            // execution.
            var output = GameRun.Play("wait 4;click OpenHomeCheats;wait 1;type coins 500;click chooseNode/Select;wait 1;type Day 1;type Nodes 2;click close;wait 1;"
                + "click languageSelector/Select;wait 1;screen;click Spanish;wait 1;screen;click CheatsExecute;wait 1;screen", data, "--debug");
            var screens = Screens(output);
            Assert.Contains("Grid/Spanish/Country: Spanish", screens[0]);
            Assert.Contains("Grid/chooseNode/Input/Value: 1_2", screens[1]);
            Assert.Contains("Grid/languageSelector/Input/Value: Spanish", screens[1]);
            Assert.Contains("Title: Bienvenido a casa", screens[2]);
            // Executing the popup saved both the coins row and the day chosen through the node
            // selector.
            var saved = File.ReadAllText(Path.Combine(data, "savegame.json"));
            Assert.Contains("\"coins\": 500", saved);
            Assert.Contains("\"day1_gate\"", saved);
            // Applying only the coins on a new save leaves the day as it was: the Map then opens day 0's tasks.
            var fresh = GameRun.NewDataFolder();
            // A second, fresh folder, so that no day from the first run leaks in.
            GameRun.Play("wait 4;click OpenHomeCheats;wait 1;type coins 500;click CheatsExecute;wait 1", fresh, "--debug");
            Assert.Contains("Task_yard/Description: Clear the yard", GameRun.LastScreen(GameRun.Play("wait 1;screen", fresh, "--scene", "Map")));
        }

        [Fact]
        public void TheAutomatedPlayThroughPlaysTheMapAndALevelWithTheInLevelCheatPanel()
        {
            // The coins cheat is applied, then the automator plays until the level runs. Next, the
            // in-level panel places a SPECIAL_BOMB by tapping cell 0 0, moves to the next board,
            // sets the time scale through the debug tools, and finally stops the test. Each step
            // is followed by a dump.
            var output = GameRun.Play("click OpenCheats;wait 1;type coins 5000;click CheatsExecute;wait 1;click AutomatorPlayNormal;wait 22;screen;"
                + "click Show Tiles;wait 0.3;click By Types;wait 0.3;click SPECIAL_BOMB;tap 0 0;wait 0.3;screen;click Next Board;wait 7;screen;"
                + "click Show Debug Tools;wait 0.3;type Time Scale 2;wait 0.3;screen;click Stop test;wait 3;screen", null, "--debug", "--scene", "Automation");
            var screens = Screens(output);
            // This analytics line shows that the automator went through the Map's play button on
            // its own.
            Assert.Contains("uiButtonClick {button=BtnPlay, scene=Map}", output);
            Assert.StartsWith("scene: Game", screens[0]);
            Assert.Contains("gui: Stop test | Cheats", screens[0]);
            Assert.DoesNotContain("Moves: 9999", screens[1]);
            // Board parses the dump into rows of characters, so [0][0] is the first character of
            // the first row, where the tapped bomb should appear.
            Assert.Equal('*', GameSession.Board(screens[1])[0][0]);
            // Level 1's second board, shown by the panel's Next Board.
            Assert.Contains("Board: 2/2", screens[2]);
            // Length counts the parsed rows of the second board.
            Assert.Equal(6, GameSession.Board(screens[2]).Length);
            Assert.Contains("Time Scale (2)", screens[3]);
            Assert.DoesNotContain("Stop test", screens[4]);
            // RunNormal from the Automation scene leads to Home instead of a level.
            Assert.Contains("scene: Home", GameRun.Play("click RunNormal;wait 1;screen", null, "--debug", "--scene", "Automation"));
        }

        [Fact]
        public void AMissionLogsItsStartFtueStepsAndCompletionWithTheirFields()
        {
            var data = GameRun.NewDataFolder();
            // The seeded save sets nextLevel to 2, so the Game scene plays level 2. That matches
            // the 200_Level2Start step and Level_2 below.
            File.WriteAllText(Path.Combine(data, "savegame.json"), "{\"progression\":{\"NormalProgression\":{\"nextLevel\":2}}}");
            var output = GameRun.Play("wait 2;option WinLevel;wait 8;click close;wait 4", data, "--debug", "--scene", "Game");
            Assert.Contains("missionStarted {isTutorial=False, context=NormalProgression, missionID=", output);
            Assert.Contains("ftue {step=200_Level2Start}", output);
            Assert.Contains("ftue {step=201_PlayerWin}", output);
            Assert.Contains("ftue {step=202_PlayerCollect}", output);
            // Only the text after the missionCompleted log is searched, so the missionStarted line
            // cannot satisfy this check. If that log is absent, IndexOf gives -1 and Substring
            // throws.
            Assert.Contains("missionName=Level_2", output.Substring(output.IndexOf("[Analytics] missionCompleted")));
            Assert.Contains(", reward={", output);
        }

        [Fact]
        public void ThePauseTogglesSwitchEffectsAndMusicAndTheChoiceIsKept()
        {
            var data = GameRun.NewDataFolder();
            // The first run turns both sounds off. The second run, with the same folder, must post
            // EffectsOff at start and never EffectsOn, which shows that the choice was stored.
            var first = GameRun.Play("wait 2;click close;wait 1;click BtnPause;wait 1;click toggleFX;wait 0.5;click toggleMusic", data, "--scene", "Map");
            Assert.Contains("[Wwise] PostEvent EffectsOff", first);
            Assert.Contains("[Wwise] PostEvent MusicOff", first);
            var second = GameRun.Play("wait 1", data, "--scene", "Map");
            Assert.Contains("[Wwise] PostEvent EffectsOff", second);
            Assert.DoesNotContain("EffectsOn", second);
        }

        [Fact]
        public void ChangingTheLanguageRewritesTheTextsOnScreen()
        {
            var output = GameRun.Play("wait 4;screen;option Language Spanish;screen", null, "--debug");
            var screens = Screens(output);
            Assert.Contains("Title: Welcome home", screens[0]);
            Assert.Contains("Title: Bienvenido a casa", screens[1]);
            Assert.Contains("BtnPlay/Label: Jugar", screens[1]);
            // At start the texts are in the device's language, or in English when the table has no column for it.
            Assert.Contains("Title: Bienvenido a casa", GameRun.LastScreen(GameRun.PlayWithLocale("es_ES.UTF-8", "wait 4;screen")));
            Assert.Contains("Title: Welcome home", GameRun.LastScreen(GameRun.PlayWithLocale("fr_FR.UTF-8", "wait 4;screen")));
        }

        [Fact]
        public void TurningTheScreenAppliesTheLandscapeCameraConfig()
        {
            // Turning the screen to 1920x1080 moves the camera's y from -3.5 to -4.5, while x
            // stays at 3.5.
            var screens = Screens(GameRun.Play("wait 2;screen;resize 1920 1080;wait 0.5;screen", null, "--scene", "Game"));
            Assert.Contains("screen: 720x1280, camera at (3.5, -3.5)", screens[0]);
            Assert.Contains("screen: 1920x1080, camera at (3.5, -4.5)", screens[1]);
        }

        [Fact]
        public void CheatValuesParseAsTheirRowsSay()
        {
            // No game run here: the cheats and texts are used directly, with the resources folder
            // set so that LocalizationManager can load its table.
            Host.SetResourcesFolder(Path.Combine(AppContext.BaseDirectory, "Resources"));
            var actions = new GeneralCheatsActions();
            ActionCheat Row(string tag) => new ActionCheat { tagAction = tag };
            actions.ExecuteAction(Row("timeScale"), "0.5");
            Assert.Equal(1f, Time.timeScale);
            actions.ExecuteAction(Row("languageSelector"), "Spanish");
            Assert.Equal("Jugar", LocalizationManager.Instance.GetText("HOME_PLAY"));
            // The language name must match in case: "spanish" throws, where "Spanish" worked
            // above.
            Assert.Throws<ArgumentException>(() => actions.ExecuteAction(Row("languageSelector"), "spanish"));
            // An unknown name leaves the language as it was, Spanish from the row above, while a
            // known one switches it.
            var home = new HomeCheatsContainer { Language = "Klingon" };
            Assert.Equal("Spanish", home.Language);
            home.Language = "English";
            Assert.Equal("Play", LocalizationManager.Instance.GetText("HOME_PLAY"));
        }

        [Fact]
        public void TheTextsTableUnquotesCommasAndReplacesItsTokens()
        {
            // One CSV row per key, with one column per language. The quoted cells keep their
            // commas, <\n> becomes a line break, and [$NAME] tokens take the replacement values
            // set below.
            Host.RegisterResource("cheat-tests/texts", () => new TextAsset("KEYS,ENGLISH,SPANISH\nA,\"one, two\",\"uno, dos\"\nB,x<\\n>y[$BLANK],b\nC,[$LEFT] left,quedan [$LEFT]\n"));
            var texts = ScriptableObject.CreateInstance<LocalizationManager>();
            texts.PathOnResources = "cheat-tests/";
            texts.AddReplacementVar("BLANK", string.Empty);
            texts.AddReplacementVar("LEFT", "3");
            // Loading by SystemLanguage returns whether the table has that language's column:
            // Spanish does, German does not. A key with no row comes back as the key itself.
            Assert.True(texts.LoadLanguage(SystemLanguage.Spanish, true));
            Assert.Equal(("uno, dos", "quedan 3", "MISSING"), (texts.GetText("A"), texts.GetText("C"), texts.GetText("MISSING")));
            texts.LoadLanguage("en");
            // Row B's English cell "x<\n>y[$BLANK]" becomes "x", a line break and "y", since BLANK
            // is replaced with nothing.
            Assert.Equal(("one, two", "x\ny"), (texts.GetText("A"), texts.GetText("B")));
            Assert.False(texts.LoadLanguage(SystemLanguage.German, true));
        }

        [Fact]
        public void OrientationAndDragThresholdsFollowTheirRules()
        {
            var seen = new List<GM3ScreenOrientation>();
            var go = new GameObject("Rules", typeof(EventSystem), typeof(DragRecognizer), typeof(TapRecognizer), typeof(DragCorrector), typeof(GM3OrientationManager));
            go.GetComponent<GM3OrientationManager>().OnOrientationChanged += seen.Add;
            // Each size is applied and followed by a frame. The four sizes raise only three
            // orientation events, all recorded in seen.
            foreach (var (w, h) in new[] { (720, 1280), (1000, 1000), (1920, 1080), (1080, 1920) })
            {
                Host.Resize(w, h);
                Host.Frame();
            }
            Assert.Equal(new[] { GM3ScreenOrientation.Portrait, GM3ScreenOrientation.Landscape, GM3ScreenOrientation.Portrait }, seen);
            // 320 dpi is twice the 160 dpi the thresholds are tuned for.
            Assert.Equal(20, go.GetComponent<EventSystem>().pixelDragThreshold);
            Assert.Equal(1f, go.GetComponent<TapRecognizer>().MoveTolerance);
            // The object is destroyed and the size restored, because the engine's state is shared
            // with the tests that run after this one.
            UnityEngine.Object.DestroyImmediate(go);
            Host.Resize(720, 1280);
            // A press that moves less than the Game scene's 20-pixel threshold is still a click.
            Assert.Contains("popups: PausePopup", GameRun.LastScreen(GameRun.Play("wait 2;drag BtnPause 15 0;wait 1;screen", null, "--scene", "Game")));
        }
    }
}
