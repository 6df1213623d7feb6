/*
 * Runs the game through GameRun.Play with a semicolon-separated command script and checks the text
 * it returns: the splash, the move to Home and its first button press; the first session's video;
 * and how a debug run and a second run with the same data behave. Screens are found by splitting
 * the output on "> screen" markers.
 */
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartShowsSplashThenHomeAfterThreeSeconds()
        {
            // wait 0.03: one frame, the one at whose end Home loads.
            var output = GameRun.Play("screen;wait 2.9;screen;wait 0.03;screen;click BtnPlay");
            Assert.Contains("[TweaksSystem] Loaded", output);
            Assert.Contains("[Wwise] LoadBank Init", output);
            Assert.Contains("[Wwise] PostEvent Play_Music_Init", output);
            // Index 0 is the output before the first screen, so screens[1] to [3] are the three
            // screens in order.
            var screens = output.Split("> screen");
            Assert.Contains("scene: Launch", screens[1]);
            Assert.Contains("Loading...", screens[1]);
            Assert.Contains("scene: Launch", screens[2]);
            Assert.Contains("scene: Home", screens[3]);
            // Home shows once its objects have started: its texts filled, the cheats button a release build hides gone.
            Assert.Contains("Title: Welcome home", screens[3]);
            Assert.DoesNotContain("OpenHomeCheats", screens[3]);
            // The analytics listener, added a frame after start-up, sees the button press.
            Assert.Contains("[Analytics] uiButtonClick {button=BtnPlay, scene=Home}", output);
        }

        [Fact]
        public void FirstSessionPlaysTheVideoAndATapAfterItLeavesHome()
        {
            // A tap at 5 s still leaves the video playing; a tap after 16 s taps the video and
            // leaves Home for Map.
            var output = GameRun.Play("wait 5;click VideoUI;wait 1;screen;wait 10;click VideoUI;wait 1;screen");
            Assert.Contains("[Wwise] LoadBank Map", output);
            Assert.Contains("[Wwise] PostEvent Play_Music_Scene_Splash", output);
            Assert.Contains("ftue {step=OpenVideo}", output);
            // Everything before the video closes: no TapVideo logged yet, and the last screen
            // there is still Home.
            var beforeEnd = output.Substring(0, output.IndexOf("ftue {step=CloseVideo}"));
            Assert.DoesNotContain("TapVideo", beforeEnd);
            Assert.Contains("scene: Home", beforeEnd.Substring(beforeEnd.LastIndexOf("> screen")));
            Assert.Contains("ftue {step=TapVideo}", output);
            Assert.StartsWith("scene: Map", GameRun.LastScreen(output));
        }

        [Fact]
        public void DebugBuildWaitsForPlayAndASecondRunIsNoFirstSession()
        {
            var data = GameRun.NewDataFolder();
            // A fresh data folder makes this the first session; with --debug the game stays on
            // Home after Play, even though the video opened.
            var first = GameRun.Play("wait 4;click BtnPlay;wait 2;screen", data, "--debug");
            Assert.Contains("ftue {step=OpenVideo}", first);
            Assert.StartsWith("scene: Home", GameRun.LastScreen(first));

            // Same data folder without --debug: the saved session means no video, and Play goes to
            // the Map.
            var second = GameRun.Play("wait 4;click BtnPlay;wait 1;screen", data);
            Assert.DoesNotContain("OpenVideo", second);
            Assert.StartsWith("scene: Map", GameRun.LastScreen(second));
        }
    }
}
