/*
 * Plays the game as a subprocess, one step at a time, and checks what it prints. GameSession
 * starts the game with GameRun.Start on a fresh data folder, optionally seeded with a savegame. Do
 * sends a batch of commands with a trailing `screen` and reads output up to that screen's
 * `buttons:` line, so each step's output ends with the board just printed. Board, Islands and
 * Number parse that last screen, and TapIsland uses them to choose the next tap. The output of
 * every step is also appended to Log, which lets a test check messages that scrolled past in
 * earlier steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A level played from the Game scene as a player would: the game runs as a subprocess and each
    /// step sends commands, then reads the screen that follows them, so the next tap can be chosen
    /// from the board on screen.
    /// </summary>
    sealed class GameSession : IDisposable
    {
        /// <summary>
        /// One long-lived game process per session, fed through its redirected standard input and
        /// read line by line from its standard output.
        /// </summary>
        readonly Process process;
        /// <summary>
        /// Accumulates the output of every Do call, in order, so a test can search the whole run
        /// rather than the last step.
        /// </summary>
        public readonly StringBuilder Log = new StringBuilder();
        public readonly string Data;

        /// <summary>Starts the Game scene (or another); savegame, when given, is the saved progress to start from.</summary>
        public GameSession(string savegame = null, string scene = "Game")
        {
            // A new folder for each session means no progress or settings leak in from another
            // test.
            Data = GameRun.NewDataFolder();
            // The file is written before the process starts, so the game reads it as its saved
            // progress when it boots.
            if (savegame != null) File.WriteAllText(Path.Combine(Data, "savegame.json"), savegame);
            process = GameRun.Start("en_US.UTF-8", Data, "--scene", scene);
        }

        /// <summary>Runs the commands, then a `screen`; returns all they printed.</summary>
        public string Do(string commands)
        {
            // Semicolons separate commands, as in GameRun.Play. Appending `screen` makes every
            // step end with a full screen dump, which the read loop below waits for.
            process.StandardInput.Write(commands.Replace(";", "\n") + "\nscreen\n");
            // Without the flush the commands could sit in the writer's buffer while the loop below
            // blocks waiting for output.
            process.StandardInput.Flush();
            var output = new StringBuilder();
            bool screen = false;
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                output.AppendLine(line);
                // Earlier commands in the batch can print their own `buttons:` lines. The loop
                // only stops once the echoed `screen` command appeared, so it stops at the dump of
                // that final screen.
                screen |= line == "> screen";
                // Reading stops here without waiting for the process to end, so the game stays
                // alive for the next Do. A closed stream (ReadLine returning null) also ends the
                // loop.
                if (screen && line.StartsWith("buttons:")) break;
            }
            Log.Append(output);
            return output.ToString();
        }

        public string Savegame => File.ReadAllText(Path.Combine(Data, "savegame.json"));

        public void Dispose()
        {
            // Closing standard input ends the command stream. The game then gets up to ten seconds
            // to exit before its handle is released.
            process.StandardInput.Close();
            process.WaitForExit(10000);
            process.Dispose();
        }

        /// <summary>The board of the screen: one string of cell codes per row (without the honey marks).</summary>
        public static string[] Board(string output)
        {
            // Only the last screen in the output counts. For a batch of several screens, the board
            // is the one printed after all commands ran.
            var lines = GameRun.LastScreen(output).Split('\n');
            int i = Array.FindIndex(lines, l => l.StartsWith("board:"));
            // Panels such as the congratulation screen print no board, and tests use a null result
            // to tell that the board has gone.
            if (i < 0) return null;
            // Board rows are the indented lines after `board:`. Spaces, honey marks and a trailing
            // carriage return are stripped, so each row is a bare string of one code per cell.
            return lines.Skip(i + 1).TakeWhile(l => l.StartsWith("  ")).Select(l => l.Replace(" ", "").Replace("~", "").TrimEnd('\r')).ToArray();
        }

        /// <summary>The cells of each same-colour island of plain tiles, largest first.</summary>
        public static List<List<(int r, int c)>> Islands(string[] board)
        {
            var seen = new HashSet<(int, int)>();
            var islands = new List<List<(int r, int c)>>();
            for (int r = 0; r < board.Length; r++)
                for (int c = 0; c < board[r].Length; c++)
                {
                    // Only letters (plain tiles) start or join islands, so specials and blockers
                    // split groups. A cell already in `seen` was claimed by an earlier island.
                    if (!char.IsLetter(board[r][c]) || !seen.Add((r, c))) continue;
                    var island = new List<(int r, int c)>();
                    // An iterative flood fill from the start cell. A cell is marked seen when it
                    // is pushed, so no cell enters the stack twice.
                    var stack = new Stack<(int r, int c)>(new[] { (r, c) });
                    while (stack.Count > 0)
                    {
                        var p = stack.Pop();
                        island.Add(p);
                        foreach (var (dr, dc) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                        {
                            var q = (r: p.r + dr, c: p.c + dc);
                            // The comparison ignores case, so hinted tiles (shown in lowercase)
                            // stay in the island of their colour.
                            if (q.r >= 0 && q.r < board.Length && q.c >= 0 && q.c < board[q.r].Length &&
                                char.ToUpper(board[q.r][q.c]) == char.ToUpper(board[r][c]) && seen.Add(q))
                                stack.Push(q);
                        }
                    }
                    islands.Add(island);
                }
            // OrderByDescending is stable, so islands of equal size keep scan order, top row first
            // and then left to right.
            return islands.OrderByDescending(i => i.Count).ToList();
        }

        /// <summary>
        /// Taps the largest island of two or more (of the colour, when there is one), after any
        /// shuffle the board needs; the screen after it settles.
        /// </summary>
        public string TapIsland(string screen, char color = '\0')
        {
            // After a shuffle or a refill the board may briefly have no group of two. This polls a
            // second at a time, at most ten times, until one appears.
            for (int n = 0; n < 10 && !Islands(Board(screen)).Any(i => i.Count > 1); n++) screen = Do("wait 1");
            var board = Board(screen);
            var islands = Islands(board).Where(i => i.Count > 1).ToList();
            // The colour check compares the island's first cell exactly. With the default colour,
            // or no island of that colour, the largest island is tapped.
            var island = islands.FirstOrDefault(i => board[i[0].r][i[0].c] == color) ?? islands[0];
            // Tapping the island's first cell is enough, since a tap on any cell of a group blasts
            // the whole group. The two-second wait lets the board settle before the screen is
            // read.
            return Do($"tap {island[0].r} {island[0].c};wait 2");
        }

        /// <summary>
        /// The label is used as a regex prefix and the last match wins. For example, "Count" also
        /// matches "ObjectiveDestroyerItem/Count: 15" and returns 15.
        /// </summary>
        public static int Number(string output, string label) =>
            int.Parse(Regex.Matches(GameRun.LastScreen(output), label + @": (\d+)").Last().Groups[1].Value);
    }

    public class GameTests
    {
        /// <summary>
        /// Saved progress whose next level is 2, so the session opens on level 2 instead of level
        /// 1.
        /// </summary>
        const string Level2 = "{\"progression\":{\"NormalProgression\":{\"nextLevel\":2}}}";

        [Fact]
        public void StartShowsTheLevelsBoardMovesAndGoal()
        {
            using var game = new GameSession();
            var screen = game.Do("wait 1");
            Assert.Contains("scene: Game", screen);
            Assert.Contains("GameUI/Moves: 20", screen);
            Assert.Contains("GameUI/Level: Level 1", screen);
            Assert.Contains("ObjectiveDestroyerItem/Count: 15", screen);
            var board = GameSession.Board(screen);
            Assert.Equal(8, board.Length);
            Assert.All(board, row => Assert.Matches("^[RBGY]{8}$", row));
            Assert.Equal("RRRRR", board[7].Substring(0, 5));
            Assert.Contains("[Analytics] missionStarted", screen);
        }

        [Fact]
        public void TapBlastsAGroupAndALoneTileCostsNothing()
        {
            using var game = new GameSession();
            var before = game.Do("wait 1");
            var board = GameSession.Board(before);
            // Islands come largest first, so Last finds a single tile. Tapping it must leave both
            // the board and the move count unchanged.
            var lone = GameSession.Islands(board).Last(i => i.Count == 1)[0];
            var screen = game.Do($"tap {lone.r} {lone.c};wait 1");
            Assert.Equal(board, GameSession.Board(screen));
            Assert.Equal(20, GameSession.Number(screen, "Moves"));

            // Row 7 is excluded because its first five cells form a red line, and a group there
            // would leave a special instead of only clearing.
            var red = GameSession.Islands(board).First(i => board[i[0].r][i[0].c] == 'R' && i.Count > 1 && i.All(p => p.r < 7));
            screen = game.Do($"tap {red[0].r} {red[0].c};wait 2");
            Assert.Equal(19, GameSession.Number(screen, "Moves"));
            // Each red cleared counts toward the goal. For example, a group of three takes 15 down
            // to 12.
            Assert.Equal(15 - red.Count, GameSession.Number(screen, "Count"));
            // In each column the tiles above the group fell into its place, and the spawners filled the top.
            var after = GameSession.Board(screen);
            for (int c = 0; c < 8; c++)
            {
                // For each column, the tiles that survive, top to bottom. For example, if the
                // group held rows 3 and 4 of column 2, the six others must fill rows 2 to 7 and
                // spawned tiles rows 0 and 1.
                var kept = string.Concat(Enumerable.Range(0, 8).Where(r => !red.Contains((r, c))).Select(r => board[r][c]));
                var column = string.Concat(after.Select(row => row[c]));
                Assert.EndsWith(kept, column);
                Assert.DoesNotContain(".", column);
            }
        }

        [Fact]
        public void AFiveTileLineLeavesItsSpecialThatATapSetsOff()
        {
            using var game = new GameSession();
            var screen = game.Do("wait 1;tap 7 0;wait 2");
            Assert.Contains("[MatchRuleIslandLineCombo] MatchActions!!", screen);
            // The cell must hold a row blaster ('-') or a column blaster ('|').
            Assert.Contains(GameSession.Board(screen)[7][0], "-|");
            // The five reds of the bottom line took the goal from 15 to 10.
            Assert.Equal(10, GameSession.Number(screen, "Count"));
            // A tap selects the special, the next one sets it off: it clears its row and spends a move.
            screen = game.Do("tap 7 0;wait 0.5;tap 7 0;wait 3");
            Assert.Contains("Play_Tile_Activation_Directional", screen);
            // Two moves are spent: one for the line and one for setting off the special.
            Assert.Equal(18, GameSession.Number(screen, "Moves"));
            Assert.Matches("^[RBGY]{8}$", GameSession.Board(screen)[7]);
        }

        [Fact]
        public void IdleShowsAHintAndABoardWithoutMovesIsShuffled()
        {
            using (var game = new GameSession())
            {
                var screen = game.Do("wait 10.5");
                var board = GameSession.Board(screen);
                // Hinted tiles are the lowercase codes. They must be a group of one code, and they
                // go back to uppercase a second later.
                var hinted = board.SelectMany((row, r) => row.Select((code, c) => (code, r, c))).Where(x => char.IsLower(x.code)).ToList();
                Assert.True(hinted.Count > 1);
                Assert.Single(hinted.Select(x => x.code).Distinct());
                Assert.Contains("Play_Tile_Hint", screen);
                Assert.DoesNotContain(GameSession.Board(game.Do("wait 1")), row => row.Any(char.IsLower));
            }
            using (var game = new GameSession(Level2))
            {
                var screen = game.Do("wait 0.1");
                // Level 2 begins with no group of two, which triggers the reshuffle checked after
                // it.
                Assert.All(GameSession.Islands(GameSession.Board(screen)), i => Assert.Single(i));
                screen = game.Do("wait 1");
                Assert.Contains("ReshufflePanel/Text: No moves left: shuffling", screen);
                screen = game.Do("wait 4");
                Assert.Contains("Play_Board_Reshuffle", screen);
                Assert.Contains(GameSession.Islands(GameSession.Board(screen)), i => i.Count > 1);
            }
        }

        [Fact]
        public void ReachingTheGoalWinsSavesAndCloseGoesToTheMap()
        {
            using var game = new GameSession();
            var screen = game.Do("wait 1");
            // Level 1 has two boards: the first one's goal shows the second, whose goal wins the level.
            for (int i = 0; i < 10 && screen.Contains("ObjectiveDestroyerItem/Count"); i++)
            {
                screen = game.TapIsland(screen, 'R');
            }
            screen = game.Do("wait 6");
            // The second board has six rows and its own move count of 15.
            Assert.Equal(6, GameSession.Board(screen).Length);
            Assert.Equal(15, GameSession.Number(screen, "Moves"));
            // The HUD shows the second board's goal, and its reds fly to it.
            Assert.Equal(6, GameSession.Number(screen, "Count"));
            screen = game.TapIsland(screen, 'R');
            Assert.Contains("Play_Tile_Destroy_Objective", screen);
            Assert.InRange(GameSession.Number(screen, "Count"), 1, 4);
            for (int i = 0; i < 15 && GameSession.Board(screen) != null && !screen.Contains("CongratulationPanel"); i++)
            {
                screen = game.TapIsland(screen, 'R');
            }
            screen = game.Do("wait 15");
            Assert.Contains("[Match3BoardGameLogic] StableBoardWin", game.Log.ToString());
            Assert.Contains("CongratulationPanel/Title: Well done!", screen);
            Assert.Null(GameSession.Board(screen));
            int coins = GameSession.Number(screen, "RewardCoins");
            Assert.True(coins >= 50);
            Assert.Contains($"\"coins\": {coins}", game.Savegame);
            Assert.Contains("\"starsCount\": 1", game.Savegame);
            Assert.Contains("\"nextLevel\": 2", game.Savegame);
            Assert.Contains("CongratulationPanel/Stars/Amount: 0", screen);
            screen = game.Do("click close;wait 3");
            Assert.Contains("CongratulationPanel/Stars/Amount: 1", screen);
            screen = game.Do("wait 5;click close;wait 3");
            Assert.Contains("[Analytics] missionCompleted", screen);
            Assert.Contains("scene: Map", screen);
            // The next level plays with no handler of the finished one left behind.
            screen = game.TapIsland(game.Do("click close;wait 1;click BtnPlay;wait 1;click ButtonPlay;wait 4"));
            Assert.Contains("GameUI/Level: Level 2", screen);
            Assert.DoesNotContain("is inactive", game.Log.ToString());
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void OutOfMovesShowsTheLosePanelAndCoinsBuyFiveMoreMoves()
        {
            // With 1000 coins the player can afford the 900-coin continue offered on the lose
            // panel.
            using var game = new GameSession("{\"coins\":1000,\"progression\":{\"NormalProgression\":{\"nextLevel\":2}}}");
            var screen = game.Do("wait 6");
            // The lose panel must be absent before each of these six taps, and present after the
            // sixth.
            for (int i = 0; i < 6; i++)
            {
                Assert.DoesNotContain("LosePanel", screen);
                screen = game.TapIsland(screen);
            }
            Assert.Contains("LosePanel/LoseReason: Out of moves!", screen);
            Assert.Contains("LosePanel/ButtonContinue/Cost: 900", screen);
            screen = game.Do("click ButtonContinue;wait 3");
            Assert.DoesNotContain("LosePanel", screen);
            // Buying the continue grants five moves, and the next tap spends one of them.
            Assert.Equal(5, GameSession.Number(screen, "Moves"));
            screen = game.TapIsland(screen);
            Assert.Equal(4, GameSession.Number(screen, "Moves"));
        }

        [Fact]
        public void PauseTogglesSoundAndExitConfirmsThenLeavesForTheMap()
        {
            using var game = new GameSession();
            var screen = game.Do("wait 1;key Escape;wait 1");
            Assert.Contains("popups: PausePopup", screen);
            screen = game.Do("click toggleFX;wait 0.5");
            Assert.Contains("PostEvent EffectsOff", screen);
            Assert.Contains("toggleFX/Check/Text: Off", screen);
            screen = game.Do("click close;wait 1;click BtnPause;wait 1;click retry;wait 1");
            Assert.Contains("LevelExitConfirmPopup/exit/Label: Retry", screen);
            screen = game.Do("click continue;wait 1;click BtnPause;wait 1;click exit;wait 1");
            Assert.Contains("popups: LevelExitConfirmPopup", screen);
            Assert.Contains("LevelExitConfirmPopup/exit/Label: Exit", screen);
            screen = game.Do("click exit;wait 3");
            Assert.Contains("[Analytics] missionAbandoned", screen);
            Assert.Contains("scene: Map", screen);
            // The Game scene unloads cleanly although no effect ran in it.
            Assert.DoesNotContain("NullReferenceException", screen);
            Assert.Contains("\"lives\": 4", game.Savegame);
        }

        [Fact]
        public void TheLossWaitsForTheBoardToSettle()
        {
            using var game = new GameSession(Level2);
            var screen = game.Do("wait 6");
            for (int i = 0; i < 5; i++) screen = game.TapIsland(screen);
            // The same wait-for-a-group as in TapIsland. Here it is done by hand because the next
            // tap must be sent without a trailing wait.
            for (int n = 0; n < 10 && !GameSession.Islands(GameSession.Board(screen)).Any(i => i.Count > 1); n++) screen = game.Do("wait 1");
            var island = GameSession.Islands(GameSession.Board(screen))[0];
            // With no wait, the screen shows the moment the last move is spent. Moves read 0, but
            // the loss waits until the board settles.
            screen = game.Do($"tap {island[0].r} {island[0].c}");
            Assert.Equal(0, GameSession.Number(screen, "Moves"));
            Assert.DoesNotContain("LosePanel", screen);
            Assert.DoesNotContain("We actually lost", screen);
            screen = game.Do("wait 2");
            Assert.Contains("We actually lost", screen);
            Assert.Contains("LosePanel", screen);
            // Played again, the level's next loss is told once: the left Game scene's GameManager no longer hears it.
            screen = game.Do("wait 3;click ButtonClose;wait 3;click ButtonPlay;wait 6");
            for (int i = 0; i < 6; i++) screen = game.TapIsland(screen);
            screen = game.Do("wait 3");
            // Log covers both plays, and each loss must log OnLoseFinished once, which makes two
            // in total.
            Assert.Equal(2, Regex.Matches(game.Log.ToString(), @"\[GameManager\] OnLoseFinished").Count);
        }
    }
}
