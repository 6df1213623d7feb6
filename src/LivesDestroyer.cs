using UnityEngine;

/// <summary>
/// Spends a life when a level is lost; none while infinite lives last or when none is left.
/// </summary>
public class LivesDestroyer : MonoBehaviour
{
    public bool CanDestroyLife
    {
        get { return !LivesSystem.InfiniteLives && LivesSystem.Instance.Lives > 0; }
    }

    public void DestroyLife()
    {
        LivesSystem.Instance.Lives--;
    }
}
