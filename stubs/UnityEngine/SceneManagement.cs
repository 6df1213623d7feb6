// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered builders;
// a load runs after the current frame.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        readonly int handleValue; readonly string nameValue; readonly int index;
        internal Scene(int handle, string name, int buildIndex) { handleValue = handle; nameValue = name; index = buildIndex; }
        public int handle => handleValue;
        public string name => nameValue;
        public bool isLoaded { get { int h = handleValue; return Engine.loadedScenes.Any(s => s.handle == h) || h == -1; } }
        /// <summary>
        /// For a scene that is not loaded, this stub runs no check and returns the root objects
        /// that carry its handle, unlike Unity, which throws an ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = handleValue;
            return Engine.AllObjects().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
        }
        public override bool Equals(object o) => o is Scene s && s.handleValue == handleValue;
        public override int GetHashCode() => handleValue;
    }

    public static partial class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Events.UnityAction<Scene> sceneUnloaded;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);

        public static int sceneCount => Engine.loadedScenes.Count;
        public static Scene GetActiveScene() => Engine.activeScene;
        public static Scene GetSceneAt(int i) => Engine.loadedScenes[i];
        public static Scene[] GetAllScenes() => Engine.loadedScenes.ToArray();
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.QueueLoad(name, mode);
    }
}
