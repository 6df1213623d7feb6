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
}
