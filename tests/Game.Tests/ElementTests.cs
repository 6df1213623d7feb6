using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The board elements, each in its level (Level_3 ... Level_10), played by taps: the specials
    /// the island rules leave, blockers and goal tiles, every goal kind, borders, dynamic
    /// difficulty and the final party.
    /// </summary>
    public class ElementTests
    {
        static GameSession Level(int n) => new GameSession($"{{\"progression\":{{\"NormalProgression\":{{\"nextLevel\":{n}}}}}}}");

        static int Count(string output, string text) => GameRun.Count(output, text);

        /// <summary>Taps a group of two or more plain tiles next to a cell shown by one of codes (else the largest group).</summary>
        static string TapNear(GameSession game, string screen, string codes)
        {
            var board = GameSession.Board(screen);
            bool Near((int r, int c) p) => new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Any(d =>
                p.r + d.Item1 >= 0 && p.r + d.Item1 < board.Length && p.c + d.Item2 >= 0 && p.c + d.Item2 < board[0].Length &&
                codes.Contains(board[p.r + d.Item1][p.c + d.Item2]));
            var island = GameSession.Islands(board).FirstOrDefault(i => i.Count > 1 && i.Any(Near));
            return island == null ? game.TapIsland(screen) : game.Do($"tap {island[0].r} {island[0].c};wait 2");
        }

        static string PlayUntil(GameSession game, string screen, string codes, Func<string, bool> done, int taps = 15)
        {
            for (int i = 0; i < taps && !done(screen) && GameSession.Board(screen) != null; i++) screen = TapNear(game, screen, codes);
            return screen;
        }

        [Fact]
        public void LinesLeaveTheirSpecialsAndTheColourBombClearsOneColourThenThePartyIsSkipped()
        {
            using var game = Level(3);
            var screen = game.Do("wait 1;tap 6 0;wait 2;tap 7 0;wait 2;tap 8 0;wait 2");
            // Six in a line leave the objective destroyer, seven the bomb, nine the colour bomb, where the line was tapped.
            var board = GameSession.Board(screen);
            Assert.Equal("^*@", string.Concat(board.Skip(6).Select(row => row[0])));
            Assert.Equal(17, GameSession.Number(screen, "Moves"));
            // The colour bomb goes off on its second tap: every tile of one colour explodes (the bomb
            // itself has the colour of its red line).
            var colours = board.SelectMany(row => row).Where(char.IsLetter).GroupBy(char.ToUpperInvariant)
                .Select(g => g.Count() + (g.Key == 'R' ? 1 : 0));
            screen = game.Do("tap 8 0;wait 0.5;tap 8 0;wait 3");
            Assert.Contains("Play_Tile_Activation_Color_Bomb", screen);
            Assert.Contains(Count(screen, "Play_Tile_Destroy_Explosion"), colours);
            // That was the goal: with moves left the final party sets the other specials off and pays their coins.
            Assert.Contains("[Match3BoardGameLogic] We actually win", screen);
            Assert.Contains("Play_Tile_Activation_Bomb", screen);
            screen = game.Do("wait 3");
            Assert.Contains("skipFreeFall/Label: Skip", screen);
            int coins = GameSession.Number(screen, "Coins/Amount");
            Assert.True(coins > 50);
            screen = game.Do("click skipFreeFall;wait 2");
            Assert.Contains("CongratulationPanel/Title: Well done!", screen);
            Assert.True(GameSession.Number(screen, "RewardCoins") >= coins);
        }

        [Fact]
        public void TwoSpecialsSwipedTogetherPlayTheirCombinedEffect()
        {
            using (var game = Level(3))
            {
                // The row and the column blaster of the top row, swiped together, clear a cross: the top row and the last column, which refill.
                var screen = game.Do("wait 1;drag 0 7 90 0;wait 3");
                Assert.Equal(1, Count(screen, "Play_Tile_Activation_Directional"));
                Assert.Equal(15, Count(screen, "Play_Tile_Destroy_Normal"));
                Assert.Equal(19, GameSession.Number(screen, "Moves"));
                Assert.DoesNotContain(GameSession.Board(screen), r => r.Contains('.'));
                // The bomb swiped onto the objective destroyer: it flies to a tile and drops the bomb's blast there,
                // so the bomb goes off after the flight starts (on their own, the bomb would go off first).
                screen = game.Do("tap 6 0;wait 2;tap 7 0;wait 2;drag 6 0 0 -90;wait 5");
                int bomb = screen.IndexOf("Play_Tile_Activation_Bomb", StringComparison.Ordinal);
                Assert.InRange(screen.IndexOf("Objective_Destroyer_Init", StringComparison.Ordinal), 0, bomb - 1);
                Assert.Equal(16, GameSession.Number(screen, "Moves"));
            }
            using (var game = Level(3))
            {
                // The bomb swiped onto the colour bomb turns every tile of the board's main colour into a bomb, which go off.
                var screen = game.Do("wait 1;tap 6 0;wait 2;tap 7 0;wait 2;tap 8 0;wait 2;drag 7 0 0 -90;wait 6");
                Assert.True(Count(screen, "Play_Tile_Creation_Bomb") > 10);
                Assert.True(Count(screen, "Play_Tile_Activation_Bomb") > 10);
            }
        }

        [Fact]
        public void ABlastNextToASpecialSetsItOffAndTheObjectiveDestroyerFliesToATile()
        {
            using var game = Level(3);
            game.Do("wait 1;tap 6 0;wait 2;tap 7 0;wait 2;tap 8 0;wait 2");
            // The bomb reaches the cells beside it: the objective destroyer above and the colour bomb below go off too.
            var screen = game.Do("tap 7 0;wait 0.5;tap 7 0;wait 6");
            Assert.Contains("Play_Tile_Activation_Bomb", screen);
            Assert.Contains("Play_Tile_Activation_Objective_Destroyer_Init", screen);
            Assert.Contains("Play_Tile_Activation_Objective_Destroyer_Finish", screen);
            Assert.Contains("Play_Tile_Activation_Color_Bomb", screen);
            Assert.Contains("We actually win", screen);
        }

        [Fact]
        public void BlockersTakeAHitFromAMatchBesideThem()
        {
            using var game = Level(4);
            var screen = game.Do("wait 1");
            Assert.Equal("332222GG", GameSession.Board(screen)[6]);
            Assert.Contains("Slot2/ObjectiveDestroyerItem/Count: 4", screen);
            // The reds hit the layered blockers (3 -> 2) and the colour blockers, which turn into plain tiles and count.
            screen = game.Do("tap 5 0;wait 2");
            var row = GameSession.Board(screen)[6];
            Assert.Equal("22", row.Substring(0, 2));
            Assert.True(char.IsLetter(row[2]) && char.IsLetter(row[3]));
            Assert.DoesNotContain("Slot0/ObjectiveDestroyerItem", screen);
            // The blues hit the barrels; broken, a barrel leaves a bomb in its cell.
            screen = game.Do("tap 5 4;wait 2");
            Assert.Equal("11", GameSession.Board(screen)[6].Substring(4, 2));
            screen = PlayUntil(game, screen, "1", s => s.Contains("Play_Tile_Barrel_Break"));
            Assert.Contains("*", GameSession.Board(screen)[6].Substring(4, 2));
            screen = PlayUntil(game, game.Do("wait 1"), "123*", s => s.Contains("CongratulationPanel"), 20);
            Assert.Contains("StableBoardWin", game.Log.ToString());
        }

        [Fact]
        public void TheHoneyPotSpreadsHoneyThatTilesClearAndTheGoalCountsIt()
        {
            using var game = Level(5);
            var screen = game.Do("wait 1;tap 5 1;wait 2");
            Assert.Contains("Play_Tile_Honey_Pop_2", screen);
            Assert.Equal('1', GameSession.Board(screen)[5][3]);
            screen = game.Do("tap 5 4;wait 3");
            Assert.Contains("Play_Tile_Honey_Break", screen);
            Assert.Equal(4, GameSession.Number(screen, "Count"));
            // The honey reached the honey cells up to two cells from the pot, each marked "~"; a group on them clears it there.
            int honey = GameRun.LastScreen(screen).Count(c => c == '~');
            var board = GameSession.Board(screen);
            var group = GameSession.Islands(board).First(i => i.Count > 1 && i.Any(p => p.c > 0 && p.c < 6 && p.r > 2 && Math.Abs(p.r - 5) + Math.Abs(p.c - 3) <= 2));
            screen = game.Do($"tap {group[0].r} {group[0].c};wait 2");
            int cleared = Count(screen, "Play_Tile_Honey_Match");
            Assert.InRange(cleared, 1, group.Count);
            Assert.Equal(4 - cleared, GameSession.Number(screen, "Count"));
            Assert.Equal(honey - cleared, GameRun.LastScreen(screen).Count(c => c == '~'));
        }

        [Fact]
        public void BottlesFlyIntoTheOpenCrateAndFullCratesCount()
        {
            using var game = Level(6);
            var screen = game.Do("wait 1");
            Assert.Equal("%%%", GameSession.Board(screen)[3].Substring(2, 3));
            // A bottle taken at once opens the first crate; the reds pick up the two others: it fills, breaks and the next opens.
            screen = game.Do("tap 3 1;wait 3;tap 4 2;wait 3");
            Assert.Equal(3, Count(screen, "Play_Tile_Wine_Crate"));
            Assert.Equal(1, GameSession.Number(screen, "Count"));
            Assert.Equal(1, GameSession.Board(screen)[6].Count(c => c == '='));
            // The spawn box controller drops new bottles while the crate left has room.
            screen = game.Do("tap 5 4;wait 3");
            Assert.InRange(GameSession.Board(screen).Sum(r => r.Count(c => c == '%')), 1, 3);
            screen = PlayUntil(game, screen, "%", s => s.Contains("CongratulationPanel"), 20);
            Assert.Contains("StableBoardWin", game.Log.ToString());
        }

        [Fact]
        public void AccumulatorsBreakAfterTheirHitsOfTheirColour()
        {
            using var game = Level(7);
            var screen = game.Do("wait 1");
            Assert.Equal(2, GameSession.Board(screen)[6].Count(c => c == '$'));
            Assert.Equal(2, GameSession.Number(screen, "Count"));
            for (int i = 0; i < 15 && !screen.Contains("CongratulationPanel") && GameSession.Board(screen) != null; i++) screen = game.TapIsland(screen);
            Assert.Contains("Objectives/Slot0/ObjectiveDestroyerItem/Count: 1", game.Log.ToString());
            Assert.Contains("StableBoardWin", game.Log.ToString());
        }

        [Fact]
        public void DropTilesLeaveAtTheBottomAndTheClockLoses()
        {
            using var game = Level(8);
            var screen = game.Do("wait 1");
            Assert.Equal('!', GameSession.Board(screen)[2][1]);
            Assert.InRange(GameSession.Number(screen, "Moves"), 28, 30);
            // Each column of reds under a drop tile lets it fall to the last row, where it leaves and counts.
            screen = game.Do("tap 3 1;wait 3;tap 3 5;wait 3");
            Assert.DoesNotContain(GameSession.Board(screen), r => r.Contains('!'));
            Assert.DoesNotContain("Slot0/ObjectiveDestroyerItem", screen);
            Assert.Equal(2, GameSession.Number(screen, "Slot1/ObjectiveDestroyerItem/Count"));
            screen = game.Do("wait 25");
            Assert.Contains("LosePanel/LoseReason", screen);
        }

        [Fact]
        public void LayersComeOffCellsAndTilesBordersAreDrawnAndABoxLeavesItsTile()
        {
            using (var game = Level(9))
            {
                var screen = game.Do("wait 1");
                Assert.True(GameSession.Number(screen, "borders") > 0);
                Assert.Equal(6, GameSession.Number(screen, "Slot0/ObjectiveDestroyerItem/Count"));
                Assert.Equal('2', GameSession.Board(screen)[3][3]);
                // Each tile destroyed on a cell takes a layer off; the goal counts the last layers.
                screen = game.Do("tap 4 0;wait 3;tap 4 4;wait 3");
                Assert.True(GameSession.Number(screen, "Slot0/ObjectiveDestroyerItem/Count") < 6);
                // Matches beside the layered tile take its layers off; its last one meets the goal that counts tile layers.
                screen = PlayUntil(game, screen, "21", s => !s.Contains("Slot1/ObjectiveDestroyerItem"));
                Assert.DoesNotContain("Slot1/ObjectiveDestroyerItem", screen);
                Assert.DoesNotContain(GameSession.Board(screen), r => r.Contains('2') || r.Contains('1'));
            }
            using (var game = Level(10))
            {
                // The core's box, broken by the match beside it, leaves what its spawn rule says: a row blaster.
                var screen = game.Do("wait 1;tap 2 2;wait 2");
                Assert.Equal('-', GameSession.Board(screen)[4][2]);
                // Every layer taken off counts for the goal that hits cells.
                screen = game.Do("tap 2 0;wait 3");
                Assert.InRange(GameSession.Number(screen, "Count"), 4, 6);
            }
        }

        [Fact]
        public void DynamicDifficultyFavoursTheGoalColourFromTheSecondRetry()
        {
            using var game = new GameSession();
            var screen = game.Do("wait 1;key Escape;wait 1;click retry;wait 1;click exit;wait 4;click ButtonPlay;wait 4");
            Assert.Contains("[Dynamic Difficulty] There is no configurations that reached the min threshold.", screen);
            screen = game.Do("key Escape;wait 1;click retry;wait 1;click exit;wait 4;click ButtonPlay;wait 4");
            Assert.Contains("[Dynamic Difficulty] Appying configuration", screen);
            // The level's four colours (the specials have none): the goal's red and one other gain what the two others lose.
            Assert.Contains("Color: Red = 0.3125", screen);
        }
    }
}
