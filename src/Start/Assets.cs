using UnityEngine;

namespace Start
{
    /// <summary>
    /// The prefabs and ScriptableObjects the game loads from Resources, registered under the paths
    /// the code asks for. Each factory builds the asset as its prefab file would hold it.
    /// </summary>
    public static partial class Assets
    {
        public static void Register()
        {
            Host.RegisterResource("Singletons/SoundManager", () =>
            {
                var go = new GameObject("SoundManager");
                go.AddComponent<WWiseSoundManager>().defaultSoundBank = "Init";
                return go;
            });
            RegisterGame();
            RegisterMap();
            RegisterStory();
            RegisterElements();
            RegisterCheats();
            RegisterDebug();
            RegisterPopups();
            RegisterPowerUps();
        }
    }
}
