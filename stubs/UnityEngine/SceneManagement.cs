// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered builders;
// a load runs after the current frame.
using System;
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
        public int buildIndex => index;
        public string path => "Assets/Scenes/" + nameValue + ".unity";
        public bool isLoaded { get { int h = handleValue; return Engine.loadedScenes.Any(s => s.handle == h) || h == -1; } }
        public bool IsValid() => handleValue != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            int h = handleValue;
            return Engine.AllObjects().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
        public override bool Equals(object o) => o is Scene s && s.handleValue == handleValue;
        public override int GetHashCode() => handleValue;
    }

    public static partial class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Events.UnityAction<Scene> sceneUnloaded;
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);

        public static int sceneCount => Engine.loadedScenes.Count;
        public static int sceneCountInBuildSettings => Engine.sceneBuilders.Count;
        public static Scene GetActiveScene() => Engine.activeScene;
        public static bool SetActiveScene(Scene s) { if (!s.isLoaded) return false; var old = Engine.activeScene; Engine.activeScene = s; RaiseActiveChanged(old, s); return true; }
        public static Scene GetSceneAt(int i) => Engine.loadedScenes[i];
        public static Scene[] GetAllScenes() => Engine.loadedScenes.ToArray();
        public static Scene GetSceneByName(string name) => Engine.loadedScenes.FirstOrDefault(s => s.name == name);
        public static Scene GetSceneByBuildIndex(int i) => Engine.loadedScenes.FirstOrDefault(s => s.buildIndex == i);
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(int index) => LoadScene(Engine.sceneBuilders[index].name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.QueueLoad(name, mode, null);
        public static void LoadScene(int index, LoadSceneMode mode) => LoadScene(Engine.sceneBuilders[index].name, mode);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(Engine.sceneBuilders[index].name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { var op = new AsyncOperation(); Engine.QueueLoad(name, mode, op); return op; }
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => LoadSceneAsync(Engine.sceneBuilders[index].name, mode);
        public static AsyncOperation UnloadSceneAsync(Scene s) { Engine.UnloadScene(s); var op = new AsyncOperation(); op.isDone = true; return op; }
        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));
        public static bool UnloadScene(string name) { UnloadSceneAsync(name); return true; }
        public static void MoveGameObjectToScene(GameObject go, Scene s) => go.SetScene(s);
    }
}
