using UnityEngine;

/// <summary>
/// Keeps a UI element over a point of the world: the pivot's screen position through the source
/// camera, held inside the screen by margin pixels. Clamped tells when it had to be held in.
/// </summary>
public class PositionTransfer : MonoBehaviour
{
    public Transform pivot;
    public Camera sourceCamera;
    public float margin = 40f;

    public bool Clamped { get; private set; }

    void LateUpdate()
    {
        var camera = sourceCamera != null ? sourceCamera : Camera.main;
        Vector2 screen = camera.WorldToScreenPoint(pivot.position);
        var clamped = new Vector2(
            Mathf.Clamp(screen.x, margin, Screen.width - margin),
            Mathf.Clamp(screen.y, margin, Screen.height - margin));
        Clamped = clamped != screen;
        transform.position = clamped;
    }
}
