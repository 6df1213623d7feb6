/*
 * Plays levels in the Game, Map and Automation scenes, through GameRun.Play or through a
 * GameSession kept open across several Do calls, then compares printed screens, board grids and
 * the saved savegame.json. Save builds a savegame at a chosen level with coins and a powerUps
 * object body, and Data writes it to a fresh folder. Column reads one board column top to bottom
 * as a string, so a removed tile and the tiles that fall into its place can be compared by string
 * operations.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The power-ups from a player's side: the hammer on the HUD, buying with coins, the unlock on a
    /// win, the boosters chosen before a level, and the older family from the in-level cheat panel.
    /// </summary>
    public class PowerUpTests
    {
        /// <summary>
        /// The powerUps text goes in as the object's body, so "" gives an empty powerUps object;
        /// the triple braces are an escaped brace around each interpolation.
        /// </summary>
        static string Save(int level, int coins, string powerUps) =>
            $"{{\"coins\":{coins},\"progression\":{{\"NormalProgression\":{{\"nextLevel\":{level}}}}},\"powerUps\":{{{powerUps}}}}}";

        static string Data(string savegame)
        {
            var data = GameRun.NewDataFolder();
            File.WriteAllText(Path.Combine(data, "savegame.json"), savegame);
            return data;
        }

        /// <summary>
        /// Takes character c of each row in turn, so index r of the result is row r.
        /// </summary>
        static string Column(string[] board, int c) => string.Concat(board.Select(row => row[c]));

        [Fact]
        public void TheHammerSmashesTheTappedTileOnItsHitAndASecondClickCancels()
        {
            // The session is disposed at the end of the method, and each Do returns the screen
            // after its commands on the same running game.
            using var game = new GameSession(Save(2, 0, "\"Hammer\":{\"amount\":2}"));
            var screen = game.Do("wait 6");
            Assert.Contains("BtnHammer/Amount: 2", screen);
            // The second BtnHammer click cancels before the tap, so no tile is selected and both
            // hammers remain.
            screen = game.Do("click BtnHammer;wait 0.5;click BtnHammer;wait 0.5;tap 3 3;wait 2");
            Assert.DoesNotContain("SelectedBoardPiece", screen);
            Assert.Contains("BtnHammer/Amount: 2", screen);

            var before = GameSession.Board(screen);
            // The tap selects tile [3,3] and plays the hammer sound, but the board is still
            // unchanged 0.2 s later.
            screen = game.Do("click BtnHammer;wait 0.5;tap 3 3;wait 0.2");
            Assert.Contains("SelectedBoardPiece: [3,3]", screen);
            Assert.Contains("Play_Power_Up_Hammer", screen);
            Assert.Equal(before, GameSession.Board(screen));
            // The clip's destroy event breaks the tile; the tiles above fall into its place.
            screen = game.Do("wait 2");
            var after = Column(GameSession.Board(screen), 3);
            // Column 3 without row 3 (for example "abcdefgh" becomes "abcefgh") must equal rows 1
            // to 7 afterwards: the tiles above moved down one place and row 0 was refilled.
            Assert.Equal(Column(before, 3).Remove(3, 1), after.Substring(1));
            Assert.Contains("BtnHammer/Amount: 1", screen);
        }

        [Fact]
        public void WithNoHammersCoinsBuyThemOrTheStoreOpens()
        {
            // 1899 coins is one short of the 1900 price, so "purchase" opens the store; after both
            // popups close, the hammer button shows + and no purchase popup remains.
            var output = GameRun.Play("wait 1;click BtnHammer;wait 1;click purchase;wait 1;screen;click close;wait 1;click close;wait 1;screen",
                Data(Save(2, 1899, "")), "--scene", "Game");
            var screens = output.Split("> screen").Skip(1).Select(GameRun.LastScreen).ToArray();
            Assert.Contains("popups: StorePopup", screens[0]);
            Assert.Contains("BtnHammer/Amount: +", screens[1]);
            Assert.DoesNotContain("PowerupPurchasePopup", screens[1]);

            var data = Data(Save(2, 2000, ""));
            // With 2000 coins, three hammers cost 1900 and leave 100; the tap at 0 0 then uses one
            // of the new hammers, leaving 2.
            output = GameRun.Play("wait 1;click BtnHammer;wait 1;screen;click purchase;wait 1;tap 0 0;wait 2;screen", data, "--scene", "Game");
            Assert.Contains("PowerupPurchasePopup/Title: Hammers", output);
            Assert.Contains("PowerupPurchasePopup/Amount: x3", output);
            Assert.Contains("PowerupPurchasePopup/Cost: 1900", output);
            Assert.Contains("vcTransaction {transaction=PowerUpPurchase, cost=1900, HammerPowerUp=3}", output);
            // The bought hammer is in hand at once.
            Assert.Contains("SelectedBoardPiece: [0,0]", output);
            Assert.Contains("BtnHammer/Amount: 2", GameRun.LastScreen(output));
            var saved = File.ReadAllText(Path.Combine(data, "savegame.json"));
            Assert.Contains("\"coins\": 100", saved);
        }

        [Fact]
        public void WinningTheLevelBeforeItsUnlockLevelGivesTheHammer()
        {
            var data = Data(Save(1, 0, "\"Hammer\":{\"amount\":5}"));
            // At level 1 the hammer is not yet on the HUD even with five in stock. WinLevel,
            // available under --debug, wins the level, and the unlock popup follows once the win
            // screen closes.
            var output = GameRun.Play("wait 1;screen;option WinLevel;wait 15;click close;wait 8;screen;click close;wait 3;screen",
                data, "--scene", "Game", "--debug");
            var screens = output.Split("> screen").Skip(1).Select(GameRun.LastScreen).ToArray();
            Assert.DoesNotContain("BtnHammer", screens[0]);
            Assert.Contains("ItemUnlockedPopup/Title: Hammer unlocked!", screens[1]);
            Assert.StartsWith("scene: Map", screens[2]);
            // The free amount replaces the stock.
            Assert.Matches("\"Hammer\": \\{\\s*\"amount\": 1", File.ReadAllText(Path.Combine(data, "savegame.json")));
        }

        [Fact]
        public void BoostersChosenBeforeTheLevelAreThrownOnTheBoard()
        {
            // One ExtraRockets in stock and 3000 coins at level 2.
            var data = Data(Save(2, 3000, "\"ExtraRockets\":{\"amount\":1}"));
            // Booster0 is picked from stock; Booster1 has none, so its click leads to a purchase
            // of three bombs; Booster2 is locked, and its click leaves it locked.
            var output = GameRun.Play("wait 1;click close;wait 1;click BtnPlay;wait 1;screen;click Booster0/BoosterItem;wait 0.5;" +
                "click Booster1/BoosterItem;wait 1;click purchase;wait 1;click Booster2/BoosterItem;wait 0.5;screen;click ButtonPlay;wait 4;screen",
                data, "--scene", "Map");
            var screens = output.Split("> screen").Skip(1).Select(GameRun.LastScreen).ToArray();
            Assert.Contains("Booster0/BoosterItem/Unlocked/Amount: 1", screens[0]);
            Assert.Contains("Booster1/BoosterItem/Empty/Amount: 0", screens[0]);
            // Colour bombs unlock later (the default unlock level).
            Assert.Contains("Booster2/BoosterItem/Locked: Locked", screens[0]);
            Assert.Contains("vcTransaction {transaction=PowerUpPurchase, cost=1900, ExtraBombsPowerUp=3}", output);
            Assert.Contains("Booster0/BoosterItem/Selected/Amount: 1", screens[1]);
            Assert.Contains("Booster1/BoosterItem/Selected/Amount: 3", screens[1]);
            Assert.Contains("Booster2/BoosterItem/Locked", screens[1]);
            // Two rocket pieces (- or |) and two bombs (*) are on the board, while the save shows
            // one of each booster spent: rockets 1 → 0, bombs 3 → 2.
            var board = string.Concat(GameSession.Board(screens[2]));
            Assert.Equal(2, board.Count(c => c == '-' || c == '|'));
            Assert.Equal(2, board.Count(c => c == '*'));
            var saved = File.ReadAllText(Path.Combine(data, "savegame.json"));
            Assert.Matches("\"ExtraRockets\": \\{\\s*\"amount\": 0", saved);
            Assert.Matches("\"ExtraBombs\": \\{\\s*\"amount\": 2", saved);
        }

        [Fact]
        public void TheOlderFamilyFromTheCheatPanelDestroysOrRecoloursWhatItReaches()
        {
            // The automated play-through brings the in-level cheat panel; stopping it leaves the board to the player.
            var steps = new[] { "SquareDestroy;wait 0.5;tap 7 0", "RowDestroy;wait 0.5;tap 3 2", "ColumnDestroy;wait 0.5;tap 3 2",
                "SingleTileDestroy;wait 0.5;tap 7 7", "DestroyTilesByColor;wait 2.5;tap 0 0;wait 3;click DestroyTilesByColor;wait 0.5;tap 0 0",
                "DestroyTilesByColor;wait 0.5;tap 0 0", "ChangeTileColor;wait 2.2;tap 4 2;wait 2;screen;click Blue;wait 0.5;tap 7 7" };
            // The automated play runs for 20 s, "Stop test" halts it, and "Show Power Ups" opens
            // the panel. Each step clicks a power-up, taps its target and takes a screen, so
            // boards[0] comes before the first step; the last step takes an extra screen, which
            // gives nine boards.
            var output = GameRun.Play("click AutomatorPlayNormal;wait 20;click Stop test;wait 2;click Show Power Ups;screen;"
                + string.Join(";", steps.Select(s => $"click {s};wait 3;screen")), Data("{\"coins\":5000}"), "--scene", "Automation", "--debug");
            var boards = output.Split("> screen").Skip(1).Select(s => GameSession.Board(GameRun.LastScreen(s))).ToArray();
            // Board i as eight column strings, each read top to bottom.
            string[] Cols(int i) => Enumerable.Range(0, 8).Select(c => Column(boards[i], c)).ToArray();
            var (b, a) = (Cols(0), Cols(1));
            // The square around the bottom corner: rows 6 and 7 of columns 0 and 1.
            Assert.All(new[] { 0, 1 }, c => Assert.Equal(b[c].Substring(0, 6), a[c].Substring(2)));
            // Columns 2 to 7 are unchanged.
            Assert.Equal(b.Skip(2), a.Skip(2));
            (b, a) = (a, Cols(2));
            // Every column lost the tile at index 3, and the tiles above it fell one place.
            Assert.All(Enumerable.Range(0, 8), c => Assert.Equal(b[c].Remove(3, 1), a[c].Substring(1)));
            (b, a) = (a, Cols(3));
            Assert.NotEqual(b[2], a[2]);
            // Only column 2 changed.
            Assert.Equal(b.Where((_, c) => c != 2), a.Where((_, c) => c != 2));
            (b, a) = (a, Cols(4));
            // Only column 7 lost its bottom tile, and its other tiles fell one place.
            Assert.Equal(b[7].Remove(7), a[7].Substring(1));
            Assert.Equal(b.Take(7), a.Take(7));
            // Each use takes one of its three, also when the player waits before the tap: the third still plays.
            (b, a) = (Cols(5), Cols(6));
            // The colour is that of the top-left tile before the step; each column keeps its other
            // tiles, in order, at its bottom.
            var color = b[0][0].ToString();
            Assert.All(Enumerable.Range(0, 8), c => Assert.EndsWith(b[c].Replace(color, ""), a[c]));
            // While the colour buttons (the board's colours, none for the specials) are open, a tap on a group does nothing.
            Assert.Contains("| Colors: | Red | Blue | Green | Yellow\n", output);
            (b, a) = (a, Cols(7));
            // The tap made while the colour buttons were open left the board as it was.
            Assert.Equal(b, a);
            (b, a) = (a, Cols(8));
            // Choosing Blue turns only the bottom tile of column 7 into B.
            Assert.Equal(b[7].Remove(7) + "B", a[7]);
            Assert.Equal(b.Take(7), a.Take(7));
        }
    }
}
