using UnityEngine;

/// <summary>
/// A controller that lives in one scene: Instance is the scene's object of that type, or null when
/// the scene has none (it is never created on demand).
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
