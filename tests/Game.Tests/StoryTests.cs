/*
 * Tests the story pieces of day 1 and the tutorial levels. Story writes a savegame that opens a
 * single node of day 1, starts the game on the Map, runs the commands and returns the screens it
 * asked for. The tutorial tests set the next level in a savegame given to a GameSession instead,
 * play from the Map into the Game scene, and check which taps and swipes the tutorial lets through
 * and what it logs. The last test runs with the DisableTutorials debug option.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The story pieces of day 1 on the Map (dialogs, the choice, naming the piggy, a task's card,
    /// the speech bubble and walk, the mini-games), each started from its step of the day as saved
    /// progress, and the tutorial level in the Game scene.
    /// </summary>
    public class StoryTests
    {
        static string[] Story(string step, string commands)
        {
            var data = GameRun.NewDataFolder();
            // Day 1, with only the given step's node open, so the story starts right at that
            // piece.
            File.WriteAllText(Path.Combine(data, "savegame.json"), $"{{\"CurrentDay\":1,\"OpenNodesIDs\":[\"{step}\"]}}");
            // The text before the first "> screen" is dropped; each later chunk keeps output after
            // its screen, so LastScreen takes the screen out of it, and screens[0] is the first
            // screen asked for.
            return GameRun.Play(commands, data, "--scene", "Map").Split("> screen").Skip(1).Select(GameRun.LastScreen).ToArray();
        }

        [Fact]
        public void ADialogTypesEachPhraseATapGoesOnAndTheChoiceTakesTheAnswer()
        {
            // Screens at 2 s and 4 s into the first phrase, then after taps to the next speaker,
            // to the question, and to the answer.
            var screens = Story("day1_dialog", "wait 2;screen;wait 2;screen;click DialogBG;wait 3;screen;click DialogBG;wait 3;click DialogBG;wait 2;screen;click rightAnswer;wait 1;screen");
            Assert.Contains("DialogUI/Speaker0/NameBox/Name: Laura", screens[0]);
            // At 2 s the phrase is still typing: the regex needs the start already shown and the
            // untyped rest inside a color tag.
            Assert.Matches("Balloon/Text: Look who.*<color=#FFFFFF00>.+</color>", screens[0]);
            Assert.Contains("Balloon/Text: Look who came to the garden!<color", screens[1]);
            Assert.Contains("TapToContinue: Tap to continue", screens[1]);
            Assert.Contains("DialogUI/Speaker3/NameBox/Name: Piggy", screens[2]);
            Assert.DoesNotContain("Speaker0", screens[2]);
            Assert.DoesNotContain("DialogUI", screens[3]);
            Assert.Contains("DialogOptionsUI/Question/Text: Will you stay with me?", screens[3]);
            Assert.Contains("DialogOptionsUI/rightAnswer/Text: Oink oink... (Maybe.)", screens[3]);
            Assert.Contains("popups: NamePiggyPopup", screens[4]);
            Assert.DoesNotContain("DialogOptionsUI", screens[4]);
            // A phrase tapped through before its hint shows leaves no hint on the next one while that types.
            var next = Story("day1_dialog", "wait 1.5;click DialogBG;click DialogBG;wait 0.6;screen")[0];
            Assert.Contains("DialogUI/Speaker3/NameBox/Name: Piggy", next);
            Assert.DoesNotContain("TapToContinue", next);
        }

        [Fact]
        public void TheNamedPiggyAnswersByItsNameOrTheDefaultThenTheGatesCardShows()
        {
            const string name = "wait 1;type NameInput {0};wait 1;click ok;wait 3;screen;click DialogBG;wait 2;screen";
            var screens = Story("day1_name", string.Format(name, "Oinky"));
            Assert.Contains("Speaker3/NameBox/Name: Oinky", screens[0]);
            Assert.Contains("Balloon/Text: Oink! I love my name!", screens[0]);
            Assert.Contains("MapTasks/Pivot0/TaskInfo(Clone)/Description: Mend the garden gate", screens[1]);
            Assert.Contains("Speaker3/NameBox/Name: Pinky", Story("day1_name", string.Format(name, ""))[0]);
        }

        [Fact]
        public void LauraMuttersWalksToTheTableAndSaysAWord()
        {
            // Screens at 0.5 s, 2 s and 4.5 s: the mutter, the word at the table, then the dialog
            // that follows.
            var screens = Story("day1_mutter", "wait 0.5;screen;wait 1.5;screen;wait 2.5;screen");
            Assert.Contains("LauraBubble/BG/Text: ...", screens[0]);
            Assert.Contains("LauraBubble/BG/Text: What a lovely table!", screens[1]);
            Assert.DoesNotContain("LauraBubble", screens[2]);
            Assert.Contains("DialogUI/Speaker0/NameBox/Name: Laura", screens[2]);
        }

        [Fact]
        public void TheWindowIsCleanAtFourOfItsSixCellsThenItsOutroPlays()
        {
            // The first stroke does not finish the window; after the second it is clean, and a tap
            // after its outro starts the next mini-game.
            var screens = Story("day1_clean", "wait 1;screen;drag CleanImage -150 -100;wait 1;screen;drag CleanImage 150 100;wait 3;screen;click DialogBG;wait 2;screen");
            Assert.Contains("MinigamesUI/Balloon/Text: Rub the window clean!", screens[0]);
            Assert.Contains("MinigamesUI/Balloon/Text", screens[1]);
            Assert.Contains("Balloon/Text: The window is sparkling!", screens[2]);
            Assert.Contains("MinigamesUI/Balloon/Text: Stop every leak!", screens[3]);
        }

        [Fact]
        public void EveryLeakEveryPaperAndEveryNewspaperTakesItsOwnInput()
        {
            // Leak2 clicked twice and Leak1 once: Leak1 stops and Leak3, never clicked, still
            // leaks. Papers and newspapers are each dragged away one at a time.
            var screens = Story("day1_fountain", "wait 1;click Leak2;click Leak2;click Leak1;wait 0.5;screen;click Leak3;wait 1.5;"
                + "drag Paper1 0 300;drag Paper2 0 300;wait 1;screen;drag Paper3 0 300;wait 4;screen;"
                + "drag Newspaper1 0 300;drag Newspaper3 0 300;wait 1;screen;drag Newspaper2 0 300;drag Newspaper1 0 300;wait 1.5;screen");
            Assert.Contains("Leaks/Leak3/Broken: Leaking!", screens[0]);
            Assert.DoesNotContain("Leak1/Broken", screens[0]);
            Assert.Contains("Gift(Clone)/Paper3/Text", screens[1]);
            Assert.DoesNotContain("Paper2/Text", screens[1]);
            Assert.Contains("Balloon/Text: Clear away the old newspapers!", screens[2]);
            Assert.Contains("Newspapers/Newspaper1/Text", screens[3]);
            Assert.DoesNotContain("Newspaper3/Text", screens[3]);
            Assert.DoesNotContain("MinigamesUI", screens[4]);
        }

        [Fact]
        public void IdleShowsTheHintAfterFifteenSecondsAndSkipSkips()
        {
            // A press in the middle of the screen starts the idle time again.
            var screens = Story("day1_fountain", "wait 10;click MinigamesUI/Minigame;wait 6;screen;wait 11;screen;click BtnSkip;wait 1;screen");
            Assert.DoesNotContain("Here!", screens[0]);
            Assert.Contains("Leak3/MinigameHighlightInteractionParticles(Clone)/Text: Here!", screens[1]);
            Assert.Contains("Balloon/Text: Unwrap the gift!", screens[2]);
        }

        [Fact]
        public void ATutorialLevelLetsOnlyItsTaughtInputThroughUntilItsLastStep()
        {
            // Level 11, the next after the plain levels, played from the Map.
            using var game = new GameSession("{\"progression\":{\"NormalProgression\":{\"nextLevel\":11}}}", "Map");
            // The popup is closed, then Play on the Map and Play in the level's popup.
            var screen = game.Do("wait 1;click close;wait 1;click BtnPlay;wait 1;click ButtonPlay;wait 4");
            Assert.Contains("TutorialPanel/Message: Tap a group of two or more tiles", screen);
            Assert.Contains("TutorialPanel/Continue: Tap to continue", screen);
            screen = game.Do("click TutorialPanel;wait 2");
            Assert.Contains("TutorialPanel/Message: Swipe the tile into the group", screen);
            Assert.Contains("[3,3] Piece/Movetile_Indicator(Clone)/Arrow/Text: Here", screen);
            // A tap and a swipe the other way do nothing; the swipe taught joins the reds and blasts them.
            var taught = GameSession.Board(screen);
            // Neither the tap at [0,0] nor the swipe from [3,4] in the wrong direction changes the
            // board.
            screen = game.Do("tap 0 0;wait 1;drag 3 4 0 90;wait 1");
            Assert.Equal(taught, GameSession.Board(screen));
            screen = game.Do("drag 3 4 -90 0;wait 2");
            // The swipe taught makes a blast, so Count falls below 10 and one move is spent.
            Assert.True(GameSession.Number(screen, "Count") < 10);
            Assert.Equal(19, GameSession.Number(screen, "Moves"));
            Assert.Contains("TutorialPanel/Message: Tap the special tile twice", screen);
            Assert.Contains("[5,2] Piece/Movetile_Indicator(Clone)/Arrow/Text: Here", screen);
            var board = GameSession.Board(screen);
            // The first cell of a group of more than one tile; tapping it is blocked during this
            // step.
            var group = GameSession.Islands(board).First(i => i.Count > 1)[0];
            screen = game.Do($"tap {group.r} {group.c};wait 1");
            Assert.Equal(board, GameSession.Board(screen));
            // Two taps on the special tile end the tutorial and spend a move, leaving 18.
            screen = game.Do("tap 5 2;wait 0.5;tap 5 2;wait 3");
            Assert.Equal(18, GameSession.Number(screen, "Moves"));
            Assert.DoesNotContain("Tutorials", screen);
            Assert.DoesNotContain("SPECIAL_AIRPLANE tile not found", game.Log.ToString());
            // After the last step any group can be tapped, which takes the moves to 17.
            Assert.Equal(17, GameSession.Number(game.TapIsland(screen), "Moves"));
            Assert.Contains("ftue {step=1103_TutorialStep03}", game.Log.ToString());
            Assert.Contains("ftue {step=1105_PlayerFree}", game.Log.ToString());
        }

        [Fact]
        public void TheHammerTutorialGivesAHammerAndAimsItAtItsTile()
        {
            using var game = new GameSession("{\"progression\":{\"NormalProgression\":{\"nextLevel\":12}}}", "Map");
            // Collect and close the popups before playing level 12.
            var screen = game.Do("wait 1;click collect;wait 1;click close;wait 1;click BtnPlay;wait 1;click ButtonPlay;wait 4");
            Assert.Contains("TutorialPanel/Message: Tap the hammer!", screen);
            Assert.Contains("BtnHammer/Amount: 1", screen);
            // The selector covers the hammer alone: another button takes its own press.
            screen = game.Do("click BtnPause;wait 1");
            Assert.Contains("uiButtonClick {button=BtnPause", screen);
            Assert.Contains("TutorialPanel/Message: Tap the hammer!", screen);
            screen = game.Do("click close;wait 1;click BtnHammer;wait 2");
            Assert.Contains("TutorialPanel/Message: Now tap the tile to smash it!", screen);
            var board = GameSession.Board(screen);
            // The tap at [0,0] is ignored, so column 0 is unchanged; the hammer smashes [3,3].
            screen = game.Do("tap 0 0;wait 1;tap 3 3;wait 5");
            Assert.Equal(board.Select(row => row[0]), GameSession.Board(screen).Select(row => row[0]));
            // Count falls to 9 only when the smashed tile was red.
            Assert.Equal(board[3][3] == 'R' ? 9 : 10, GameSession.Number(screen, "Count"));
            Assert.Contains("BtnHammer/Amount: +", screen);
            Assert.DoesNotContain("Tutorials", screen);
        }

        [Fact]
        public void TheTutorialsCheatTurnsThemOff()
        {
            var data = GameRun.NewDataFolder();
            // The gate node is open and the next level is 11, the same tutorial level as above.
            File.WriteAllText(Path.Combine(data, "savegame.json"), "{\"CurrentDay\":1,\"OpenNodesIDs\":[\"day1_gate\"],\"progression\":{\"NormalProgression\":{\"nextLevel\":11}}}");
            // The DisableTutorials debug option is set before Play, so level 11 loads with no
            // tutorial panel.
            var output = GameRun.Play("option DisableTutorials true;wait 1;click BtnPlay;wait 1;click ButtonPlay;wait 4;screen", data, "--scene", "Map", "--debug");
            Assert.Contains("GameUI/Level: Level 11", GameRun.LastScreen(output));
            Assert.DoesNotContain("TutorialPanel", GameRun.LastScreen(output));
        }
    }
}
