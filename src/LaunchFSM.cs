/*
 * Loads the Home scene splashTime seconds after Start, three by default.
 */
using UnityEngine;

public class LaunchFSM : MonoBehaviour
{
    public float splashTime = 3f;

    void Start()
    {
        this.DoAfterSeconds(splashTime, () => 
            {
                SceneLoader.LoadScene("Home");
            });
    }
}
