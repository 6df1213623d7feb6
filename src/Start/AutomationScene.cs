using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The automation scene a tester starts from: play the game automatically (with the in-level
    /// cheat panel on), run it normally from Home, or open the cheats.
    /// </summary>
    public static partial class Scenes
    {
        static void Automation()
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas(null, "AutomationUI");
            Build.Button(canvas.transform, "AutomatorPlayNormal", "AUTOMATION_PLAY");
            Build.Button(canvas.transform, "RunNormal", "AUTOMATION_RUN");
            Build.Button(canvas.transform, "OpenCheats", "AUTOMATION_CHEATS");
            Popups(canvas.transform);

            // The players' object is kept across scenes once the play starts; the scene's buttons stay here.
            var players = Build.Root("AutomationPlayers");
            var playNormal = players.AddComponent<UIAutomationPlayNormal>();
            var gamePlayer = players.AddComponent<UIAutomationGamePlayer>();
            gamePlayer.addGameCheats = true;
            gamePlayer.enabled = false;
            Build.Root("Automator").AddComponent<UIAutomationScene>().automatorPlayNormal = playNormal;
            Build.ActivateRoots();
        }

        /// <summary>The popups' layer: the background and the PopupManager the popups open under.</summary>
        static void Popups(Transform canvas)
        {
            var popups = Build.Child(canvas, "Popups");
            var bg = Build.FullScreen(Build.Child(popups.transform, "PopupBG", false));
            bg.AddComponent<Image>();
            Build.Clips(bg, ("PopupBGIn", 0.2f));
            popups.AddComponent<PopupManager>().bg = bg.AddComponent<PopupBG>();
        }
    }
}
