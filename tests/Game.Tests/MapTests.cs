/*
 * Drives the game from the Map scene with a script of semicolon-separated commands passed to
 * GameRun.Play, then checks the printed screens, the log output and the savegame.json left in the
 * run's data folder. Each test starts either from a fresh data folder or from one that Data seeds
 * with savegame JSON, so the day, stars, coins, lives and progression are fixed before the run.
 * Screens cuts the output at each "> screen" command, so screens[i] is the i-th snapshot in script
 * order. Two tests call the game's types directly, for reward-string parsing and for the
 * savegame's save-and-load cycle.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Map, played from its scene (a build whose first scene is Map) with a savegame set up as a
    /// player's progress would leave it.
    /// </summary>
    [Collection("Engine")]
    public class MapTests
    {
        /// <summary>
        /// When data is left out, null is passed on to GameRun.Play, so these runs read nothing
        /// back from a folder afterwards.
        /// </summary>
        static string Map(string commands, string data = null) => GameRun.Play(commands, data, "--scene", "Map");

        /// <summary>
        /// Writes the given JSON text unchanged as savegame.json, so the run loads that progress at
        /// start. It returns the folder so the test can read the file again after the run.
        /// </summary>
        static string Data(string savegame)
        {
            var data = GameRun.NewDataFolder();
            File.WriteAllText(Path.Combine(data, "savegame.json"), savegame);
            return data;
        }

        /// <summary>
        /// The saved file is checked in its indented form, for example "\"starsCount\": 2" with a
        /// space after the colon, which differs from the compact JSON the tests seed.
        /// </summary>
        static string Saved(string data) => File.ReadAllText(Path.Combine(data, "savegame.json"));

        /// <summary>
        /// Skip(1) drops the text before the first "&gt; screen". With "wait 1;screen;click
        /// collect;wait 1;screen" two pieces remain, each reduced by GameRun.LastScreen.
        /// </summary>
        static string[] Screens(string output) => output.Split("> screen").Skip(1).Select(GameRun.LastScreen).ToArray();

        /// <summary>
        /// Local-clock ticks the given minutes from now, for nextLifeTicks; a negative value puts
        /// the due time in the past, so TicksIn(-10) means a life fell due ten minutes ago.
        /// </summary>
        static long TicksIn(double minutes) => DateTime.Now.AddMinutes(minutes).Ticks;

        [Fact]
        public void EnteringOnDayZeroOpensTheDaysTasks()
        {
            var data = GameRun.NewDataFolder();
            // A fresh folder has no savegame, so the run starts on day zero and its tasks popup is
            // open one second in.
            var screen = GameRun.LastScreen(Map("wait 1;screen", data));
            Assert.Contains("popups: TasksPopup", screen);
            Assert.Contains("Task_yard/Description: Clear the yard", screen);
            // After the run, the saved file contains the yard task's node id.
            Assert.Contains("\"day0_yard\"", Saved(data));
        }

        [Fact]
        public void ANewDayShowsItsCardThenItsTasks()
        {
            // A press on the tasks button under the open popup lands on the popups' background, which closes it.
            var screens = Screens(Map("wait 1;screen;wait 2;click BtnTasks;wait 1;screen;click BtnTasks;wait 1;screen", Data("{\"CurrentDay\":1,\"starsCount\":1}")));
            // The first snapshot, taken one second in, still shows the card for CurrentDay 1.
            Assert.Contains("NewDayUI/ChapterIdx: DAY 1", screens[0]);
            Assert.Contains("NewDayUI/ChapterName: THE GARDEN", screens[0]);
            // With starsCount 1, the day's list prices the table at 2 stars and the gate at 1.
            Assert.Contains("Task_table/table/Cost: 2", screens[1]);
            Assert.Contains("Task_gate/gate/Cost: 1", screens[1]);
            Assert.DoesNotContain("popups: TasksPopup", screens[2]);
        }

        [Fact]
        public void TheDailyRewardShowsWhenDueAndIsCollected()
        {
            // A save at level 12 opens the daily reward popup on entry, and the collected 900
            // coins then show on the coins button.
            var data = Data("{\"progression\":{\"NormalProgression\":{\"nextLevel\":12}}}");
            var output = Map("wait 1;screen;click collect;wait 1;screen", data);
            var screens = Screens(output);
            Assert.Contains("popups: DailyRewardPopup", screens[0]);
            Assert.Contains("RewardItem(Clone)/Amount: x900", screens[0]);
            Assert.Contains("BtnCoins/Coins: 900", screens[1]);
            Assert.Contains("[Analytics] uiButtonClick {button=collect, scene=Map}", output);
            Assert.Contains("sc\\u0022:1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        }

        [Fact]
        public void ATaskOpensTheSkinChoiceAndTheDayGoesOn()
        {
            var data = GameRun.NewDataFolder();
            // Tapping the yard task goes straight to the skin choice; BtnDone keeps the selected
            // skin, and two seconds later the tasks list shows the next task.
            var output = Map("wait 1;click yard;wait 1;screen;click BtnDone;wait 2;click BtnTasks;wait 1;screen", data);
            var screens = Screens(output);
            Assert.Contains("Notes/Title: Plain benches", screens[0]);
            // The notes show the selected skin's price: the plain benches cost nothing.
            Assert.DoesNotContain("Notes/Cost", screens[0]);
            // A first choice offers no cancel button.
            Assert.DoesNotContain("BtnCancel", screens[0]);
            Assert.Contains("Task_fountain/Description: Fix the fountain", screens[1]);
            Assert.Contains("firstChoice {taskChoice=0_Yard_Benches", output);
            // The choice is logged as firstChoice with day and item, and skin index 0 is saved for
            // Yard_Benches.
            Assert.Contains("\"Yard_Benches\": 0", Saved(data));
        }

        [Fact]
        public void ATaskCompletesOnlyWhenTheStarsPayForIt()
        {
            // string.Format fills starsCount, and the doubled braces are literal JSON braces. The
            // fountain is the only open node, and the yard already has skin 0.
            const string save = "{{\"starsCount\":{0},\"OpenNodesIDs\":[\"day0_fountain\"],\"itemSkins\":{{\"Yard_Benches\":0}}}}";
            const string play = "wait 1;click fountain;wait 1;screen";
            var poor = Data(string.Format(save, 0));
            // With 0 stars the fountain opens no edit UI, and its node stays open in the save.
            Assert.DoesNotContain("EditUI", Screens(Map(play, poor))[0]);
            Assert.Contains("\"day0_fountain\"", Saved(poor));
            var rich = Data(string.Format(save, 3));
            Assert.Contains("Notes/Title: Stone fountain", Screens(Map(play, rich))[0]);
            // With 3 stars the fountain is done and 3 − 1 = 2 stars are saved, so the fountain
            // costs one star.
            Assert.Contains("\"starsCount\": 2", Saved(rich));
        }

        [Fact]
        public void TheLastTaskEndsTheDayAndTheMapReloadsOnTheNext()
        {
            var data = Data("{\"starsCount\":1,\"OpenNodesIDs\":[\"day0_fountain\"],\"itemSkins\":{\"Yard_Benches\":0}}");
            // One star pays for the fountain, the last open node; after BtnDone the snapshot two
            // seconds later has no main UI, and 2.5 s after that the next day's card is up.
            var output = Map("wait 1;click fountain;wait 1;click BtnDone;wait 2;screen;wait 2.5;screen", data);
            var screens = Screens(output);
            Assert.DoesNotContain("MainUI", screens[0]);
            Assert.Contains("PostEvent Play_Music_Fade_Out", output);
            Assert.Contains("NewDayUI/ChapterIdx: DAY 1", screens[1]);
            Assert.Contains("\"CurrentDay\": 1", Saved(data));
            // The new day is saved with CurrentDay 1 and the open nodes cleared to null.
            Assert.Contains("\"OpenNodesIDs\": null", Saved(data));
        }

        [Fact]
        public void AfterTheLastDayThereAreNoMoreTasks()
        {
            // With CurrentDay 2 the tasks button finds no day left and opens the no-more-tasks
            // popup.
            var screen = GameRun.LastScreen(Map("wait 1;click BtnTasks;wait 1;screen", Data("{\"CurrentDay\":2}")));
            Assert.Contains("popups: NoMoreTasksPopup", screen);
        }

        [Fact]
        public void TheHubsButtonsOpenTheirPopupsAndPauseLeadsHome()
        {
            // Each "click close" dismisses the popup opened on entry or by the previous button so
            // the next hub button can be reached; Escape opens the pause popup.
            var output = Map("wait 1;click close;wait 1;click BtnStars;wait 1;screen;click close;wait 1;click BtnCoins;wait 1;screen;"
                + "click close;wait 1;click BtnAlbum;key Escape;wait 1;screen;click toggleMusic;wait 1;screen;click exit;wait 1;screen");
            var screens = Screens(output);
            Assert.Contains("popups: GameLoopPopup", screens[0]);
            Assert.Contains("popups: StorePopup", screens[1]);
            // The album button is not active in this run; the miss is written to the output and
            // the script goes on.
            Assert.Contains("! no active object named BtnAlbum", output);
            Assert.Contains("popups: PausePopup", screens[2]);
            Assert.Contains("toggleMusic/Check/Text: Off", screens[3]);
            Assert.Contains("PostEvent MusicOff", output);
            // Exit from pause leaves the Map for the Home scene.
            Assert.StartsWith("scene: Home", screens[4]);
        }

        [Fact]
        public void HoldingAnItemEditsItsSkinThatCoinsBuy()
        {
            // Day 1 with the table open and the benches already on skin 0; coins are filled in by
            // string.Format.
            const string save = "{{\"coins\":{0},\"CurrentDay\":1,\"OpenNodesIDs\":[\"day1_table\"],\"itemSkins\":{{\"Yard_Benches\":0}}}}";
            // A long press on the benches' renderer opens their skin editor, Option2 picks skin 2,
            // and BtnDone tries to buy it.
            const string choose = "wait 1;longpress Yard_Benches/Renderer;wait 1;click Option2/Yard_Benches;wait 0.5;click BtnDone;wait 1;screen;";
            var poor = Data(string.Format(save, 100));
            // With 100 coins the purchase opens the store; closing it and cancelling returns to
            // the main UI, and the save keeps skin 0.
            var screens = Screens(Map(choose + "click close;wait 1;click BtnCancel;wait 1;screen", poor));
            Assert.Contains("popups: StorePopup", screens[0]);
            Assert.Contains("MainUI", screens[1]);
            Assert.Contains("\"Yard_Benches\": 0", Saved(poor));
            var rich = Data(string.Format(save, 500));
            // With 500 coins skin 2 is bought: 500 − 300 leaves 200, and skin 2 is saved.
            Assert.Contains("BtnCoins/Coins: 200", Screens(Map(choose, rich))[0]);
            Assert.Contains("\"Yard_Benches\": 2", Saved(rich));
        }

        [Fact]
        public void PlayShowsTheNextLevelsGoalsAndPlayLoadsIt()
        {
            // With no data folder the run starts at level 1, whose goal counts 15 of a destroyer
            // objective; ButtonPlay then loads the Game scene.
            var screens = Screens(Map("wait 1;click close;wait 1;click BtnPlay;wait 1;screen;click ButtonPlay;wait 2;screen"));
            Assert.Contains("LevelInfoPopup/Title: LEVEL 1", screens[0]);
            Assert.Contains("ObjectiveDestroyerItem/Count: 15", screens[0]);
            Assert.StartsWith("scene: Game", screens[1]);
            // A level whose goal counts layers of cells shows it without a board in play.
            var output = Map("wait 1;click close;wait 1;click BtnPlay;wait 1;screen", Data("{\"progression\":{\"NormalProgression\":{\"nextLevel\":9}}}"));
            Assert.Contains("LevelInfoPopup/Title: LEVEL 9", output);
            // For level 9 it is enough that the popup opens and no exception reaches the output.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ALostLevelSpendsALifeAndTheMapThenOffersLives()
        {
            // One life with the next one due in 20 minutes, and the run starts in the Game scene
            // rather than the Map.
            var data = Data($"{{\"lives\":1,\"nextLifeTicks\":{TicksIn(20)},\"CurrentDay\":1,\"OpenNodesIDs\":[\"day1_table\"]}}");
            // Pause, exit and exit again quit the level; four seconds later the Map shows no
            // lives, so BtnPlay opens the lives popup.
            var output = GameRun.Play("wait 1;click BtnPause;wait 1;click exit;wait 1;click exit;wait 4;screen;click close;wait 1;click BtnPlay;wait 1;screen", data, "--scene", "Game");
            var screens = Screens(output);
            Assert.StartsWith("scene: Map", screens[0]);
            Assert.Contains("Counter/Lives: 0 lives", screens[0]);
            Assert.Contains("popups: LivesPopup", screens[1]);
        }

        [Fact]
        public void PastTheLastLevelTheChallengeOpens()
        {
            // The levels run to 100; past them, the challenge plays levels from 15 to 100.
            var data = Data("{\"progression\":{\"NormalProgression\":{\"nextLevel\":101}}}");
            // "collect" takes the daily reward due at this level and "close" clears the popup
            // behind it. BtnPlay past level 100 opens the no-more-levels popup; closing it brings
            // up the challenge popup at 0 of 3, and "play" starts a challenge level.
            var output = Map("wait 1;click collect;wait 1;click close;wait 1;click BtnPlay;wait 1;screen;click close;wait 1.5;screen;click play;wait 1;screen", data);
            var screens = Screens(output);
            Assert.Contains("popups: NoMoreLevelsPopup", screens[0]);
            Assert.Contains("popups: EndContentChallengePopup", screens[1]);
            Assert.Contains("Active/Progression: 0/3", screens[1]);
            Assert.Contains("[Analytics] challengeStarted", output);
            Assert.Contains("LevelInfoPopup/Objectives/Slot0/ObjectiveDestroyerItem/Count", screens[2]);
        }

        [Fact]
        public void TheChallengesLastChestGivesItsRewardsThenTheCooldown()
        {
            // The $type entry names Savegame's EndLevelContentProgressionInfo so that this type is
            // built on load; three level indices with nextLevel 4 and CurrentGameContext 2 put the
            // run at the challenge's last chest.
            var data = Data("{\"CurrentDay\":1,\"OpenNodesIDs\":[\"day1_table\"],\"CurrentGameContext\":2,\"progression\":{\"EndLevelContent\":"
                + "{\"$type\":\"Savegame+EndLevelContentProgressionInfo, Assembly-CSharp\",\"lastAnimLevel\":3,\"nextLevel\":4,\"levelsIdxs\":[15,20,30]}}}");
            var output = Map("wait 2.5;screen;click collect;wait 1;screen", data);
            var screens = Screens(output);
            // The reward popup opens over the challenge popup 2.5 s in, with no click needed.
            Assert.Contains("popups: EndContentChallengePopup, RewardPopup", screens[0]);
            Assert.Contains("Cooldown/Countdown: 24:00:00", screens[1]);
            Assert.DoesNotContain("EndContentChallengePopup/Active/play", screens[1]);
            Assert.Contains("BtnCoins/Coins: 1000", screens[1]);
            Assert.Contains("[Analytics] challengeCompleted", output);
            // After collecting, the challenge shows a 24-hour cooldown with no play button, 1000
            // coins, and seven lives saved.
            Assert.Contains("\"lives\": 7", Saved(data));
        }

        [Fact]
        public void WithNoLivesTheLivesPopupCountsDownAndRefillsForCoins()
        {
            // 1000 coins, no lives, and the next life due in ten minutes.
            var data = Data($"{{\"coins\":1000,\"lives\":0,\"nextLifeTicks\":{TicksIn(10)},\"CurrentDay\":1,\"OpenNodesIDs\":[\"day1_table\"]}}");
            var output = Map("wait 1;screen;wait 60;screen;click refill;wait 1;screen", data);
            var screens = Screens(output);
            Assert.Contains("Counter/Lives: 0 lives", screens[0]);
            // The countdown is matched only down to the tens of seconds (09:5x), which leaves room
            // for start-up delay; sixty seconds later it reads 08:5x.
            Assert.Contains("Recharging/NextLife: 09:5", screens[0]);
            Assert.Contains("Recharging/NextLife: 08:5", screens[1]);
            // The refill costs 900 for 5 lives, leaving 1000 − 900 = 100 coins.
            Assert.Contains("vcTransaction {transaction=LivesRefill, cost=900, Lives=5}", output);
            Assert.Contains("BtnCoins/Coins: 100", screens[2]);
        }

        [Fact]
        public void LivesComeBackOnePerPeriodUpToTheMaximum()
        {
            const string save = "{{\"lives\":{0},\"nextLifeTicks\":{1},\"CurrentDay\":1,\"OpenNodesIDs\":[\"day1_table\"]}}";
            const string look = "wait 1;click BtnLives;wait 1;screen";
            // 3 lives with a life due 10 minutes ago gives 4, and the next one is 19:5x away; the
            // next life is counted from the missed due time, so a period is 30 minutes.
            var one = GameRun.LastScreen(Map(look, Data(string.Format(save, 3, TicksIn(-10)))));
            Assert.Contains("Counter/Lives: 4 lives", one);
            Assert.Contains("Recharging/NextLife: 19:5", one);
            // One life with a life due 180 minutes ago has earned more lives than the maximum, and
            // the count holds at 5.
            var full = GameRun.LastScreen(Map(look, Data(string.Format(save, 1, TicksIn(-180)))));
            Assert.Contains("Full/Lives: 5 lives", full);
            // With no lives left the Map opens the lives popup itself.
            var later = GameRun.LastScreen(Map("wait 302;screen", Data(string.Format(save, 0, TicksIn(5)))));
            // A life due 5 minutes out arrives within the 302-second wait, so the counter reads 1.
            Assert.Contains("Counter/Lives: 1 lives", later);
        }

        [Fact]
        public void ASecondRunGoesOnWithTheSameProgress()
        {
            var data = Data("{\"coins\":500}");
            // The first run, with 500 coins, buys benches skin 2 through the yard task and saves
            // to the folder.
            Map("wait 1;click yard;wait 1;click Option2/Yard_Benches;wait 0.5;click BtnDone;wait 2", data);
            // The second run on the same folder starts with 200 coins and the fountain next; the
            // benches' editor now shows Iron benches and a cancel button.
            var screens = Screens(Map("wait 1;screen;click close;wait 1;longpress Yard_Benches/Renderer;wait 1;screen", data));
            Assert.Contains("BtnCoins/Coins: 200", screens[0]);
            Assert.Contains("Task_fountain/Description: Fix the fountain", screens[0]);
            Assert.Contains("Notes/Title: Iron benches", screens[1]);
            Assert.Contains("BtnCancel", screens[1]);
        }

        [Fact]
        public void RewardStringsParseIntoRewards()
        {
            // Entries are split on "|"; "bad" and the Unknown name yield no reward, and the other
            // entries keep their order.
            var rewards = Reward.TryParseRewards("500xCoins|1xLives|bad|2xHammerPowerUp|3xUnknown").ToArray();
            Assert.Equal(new[] { "Coins:500", "Lives:1", "HammerPowerUp:2" }, rewards.Select(r => r.name + ":" + r.amount));
            Assert.Equal(Reward.RewardNames.HammerPowerUp, Reward.GetPowerUpRewardName(PowerupType.Hammer));
            // The analytics info is keyed by reward name, so Lives maps to its amount 1.
            Assert.Equal(1, Reward.GetAnalyticsInfo(rewards)["Lives"]);
        }

        [Fact]
        public void TheSavegameRoundTripsThroughItsFile()
        {
            // Points the game at a fresh data folder before anything is saved or loaded.
            Host.Configure(GameRun.NewDataFolder(), 0, false);
            var save = new Savegame { coins = 7, CurrentDay = 1, OpenNodesIDs = new System.Collections.Generic.List<string> { "day1_gate" } };
            save.itemSkins["Yard_Benches"] = 2;
            // Adding to the list returned for the context changes the savegame itself, as the
            // value read back after loading shows.
            save.GetProgressionInfo<Savegame.EndLevelContentProgressionInfo>(Savegame.GameContext.EndLevelContent).levelsIdxs.Add(20);
            // NewDay also saves: Load then reads CurrentDay 2 with the open nodes cleared, while
            // coins, skins and challenge indices are kept.
            save.NewDay();
            var loaded = Savegame.Load();
            Assert.Equal((7, 2, 2), (loaded.coins, loaded.CurrentDay, loaded.itemSkins["Yard_Benches"]));
            Assert.Null(loaded.OpenNodesIDs);
            Assert.Equal(20, loaded.GetProgressionInfo<Savegame.EndLevelContentProgressionInfo>(Savegame.GameContext.EndLevelContent).levelsIdxs[0]);
        }
    }
}
