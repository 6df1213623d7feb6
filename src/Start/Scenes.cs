/*
 * Builds each scene of the build in code and registers it by name with Host. Each builder creates
 * the camera and event system, then a canvas with its UI, then the scene's FSM root. Every builder
 * ends with Build.ActivateRoots, once every object and reference is set. "Debug" is registered
 * with GameWithDebugComponents, not with a builder of its own name.
 */
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The scenes of the build, in build order, each built as its scene file would hold it.
    /// </summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            Host.RegisterScene("Launch", Launch);
            Host.RegisterScene("Home", Home);
            Host.RegisterScene("Map", Map);
            Host.RegisterScene("Game", Game);
            Host.RegisterScene("Automation", Automation);
            Host.RegisterScene("Debug", GameWithDebugComponents);
        }

        static void Launch()
        {
            Build.Camera();
            Build.EventSystem();
            var canvas = Build.Canvas(null, "LaunchUI-Canvas");
            Build.Child(canvas.transform, "Splash").AddComponent<UnityEngine.UI.Image>();
            Build.Label(canvas.transform, "Loading", null, "LAUNCH_LOADING");
            Build.Root("LaunchFSM").AddComponent<LaunchFSM>();
            Build.ActivateRoots();
        }

        static void Home()
        {
            Build.Camera();
            Build.EventSystem();
            var ui = Build.Root("UI");
            var canvas = Build.Canvas(ui.transform, "HomeUI-Canvas");
            Build.Label(canvas.transform, "Title", null, "HOME_TITLE");
            var cheatsUI = Build.Child(canvas.transform, "CheatsUI");
            // The button made here goes straight into UICheatsHome, and the same cheatsUI object
            // is later handed to HomeFSM's idle state.
            cheatsUI.AddComponent<UICheatsHome>().btnCheats = Build.Button(cheatsUI.transform, "OpenHomeCheats");

            var intro = Build.Child(canvas.transform, "IntroUI");
            intro.AddComponent<UIAnimations>();
            Build.Clips(intro, ("Show", 0.5f), ("Hide", 0.5f), ("ShowFirstSession", 1f), ("ShowVideo", 0.5f));
            Build.Button(intro.transform, "BtnPlay", "HOME_PLAY");
            var video = Build.Child(intro.transform, "VideoUI");
            video.AddComponent<UnityEngine.UI.Image>();
            video.AddComponent<UIButtonClick>();
            video.AddComponent<VideoComponentListener>();

            Popups(canvas.transform);

            // The FSM and its states are made after all UI exists, so the idle state gets the
            // already built cheatsUI.
            var home = Build.Root("HomeFSM").AddComponent<HomeFSM>();
            home.stateEnter = new HomeFSMStateEnter();
            home.stateIdle = new HomeFSMStateIdle { cheatsUI = cheatsUI };
            home.stateExit = new HomeFSMStateExit();
            Build.ActivateRoots();
        }
    }
}
