using UnityEngine.SceneManagement;

/// <summary>
/// Every scene change of the game goes through here.
/// </summary>
public static class SceneLoader
{
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>Loads the scene, added to the open ones when additive; onLoaded runs once it has loaded.</summary>
    public static void LoadScene(string sceneName, bool additive, System.Action onLoaded)
    {
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = null;
        loaded = (scene, mode) =>
        {
            SceneManager.sceneLoaded -= loaded;
            onLoaded.SafeInvoke();
        };
        SceneManager.sceneLoaded += loaded;
        SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }
}
