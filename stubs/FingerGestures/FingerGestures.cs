// Stand-in for the FingerGestures library: tap and drag recognizers raise their OnGesture event for
// the taps and drags the host delivers (FingerGestures.SimulateTap/SimulateDrag; a drag once it is
// past the recognizer's MoveTolerance), with the object under the finger found by the recognizer's
// ScreenRaycaster (a physics raycast through the main camera).
using UnityEngine;

public enum ContinuousGesturePhase { Started, Updated, Ended }

public partial struct ScreenRaycastData
{
    public RaycastHit Hit3D;
    public GameObject GameObject => Hit3D.collider != null ? Hit3D.collider.gameObject : null;
}

public abstract partial class Gesture
{
    /// <summary>The object under the finger now, and where the gesture began.</summary>
    public GameObject Selection { get; internal set; }
    public GameObject StartSelection { get; internal set; }
}

public partial class TapGesture : Gesture { }

public partial class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
}

public delegate void GestureEventHandler<T>(T gesture) where T : Gesture;

public abstract partial class GestureRecognizer : MonoBehaviour
{
    public float MoveTolerance = 0.5f;

    internal void Pick(Gesture gesture, Vector2 screenPos)
    {
        var raycaster = GetComponent<ScreenRaycaster>();
        ScreenRaycastData data = default;
        if (raycaster != null) raycaster.Raycast(screenPos, out data);
        gesture.Selection = data.GameObject;
    }
}

public abstract partial class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
    public event GestureEventHandler<T> OnGesture;
    internal void Raise(T gesture) => OnGesture?.Invoke(gesture);
}

public partial class TapRecognizer : GestureRecognizerTS<TapGesture> { }
public partial class DragRecognizer : GestureRecognizerTS<DragGesture> { }

public partial class ScreenRaycaster : MonoBehaviour
{
    public LayerMask IgnoreLayerMask;

    public bool Raycast(Vector2 screenPos, out ScreenRaycastData hitData)
    {
        hitData = default;
        var cam = Camera.main;
        if (cam == null || !cam.isActiveAndEnabled) return false;
        return Physics.Raycast(cam.ScreenPointToRay(screenPos), out hitData.Hit3D, Mathf.Infinity, ~IgnoreLayerMask);
    }
}

public static partial class FingerGestures
{
    const int DragSteps = 5;

    /// <summary>The stand-in's host entry: a tap at a screen position, delivered to every active tap recognizer.</summary>
    public static void SimulateTap(Vector2 screenPos)
    {
        // The finger down is also the mouse button's, as Unity simulates a mouse with touches.
        Host.Key(KeyCode.Mouse0);
        foreach (var r in Object.FindObjectsOfType<TapRecognizer>())
        {
            var g = new TapGesture();
            r.Pick(g, screenPos);
            g.StartSelection = g.Selection;
            r.Raise(g);
        }
    }

    /// <summary>The stand-in's host entry: a drag from one screen position to another over a few frames,
    /// delivered to every active drag recognizer as its Started (once the finger is past the recognizer's
    /// MoveTolerance), Updated and Ended phases.</summary>
    public static void SimulateDrag(Vector2 from, Vector2 to)
    {
        var recognizers = Object.FindObjectsOfType<DragRecognizer>();
        var gestures = new DragGesture[recognizers.Length];
        var step = (to - from) / DragSteps;
        for (int s = 1; s <= DragSteps; s++)
        {
            Host.Frame();
            for (int i = 0; i < recognizers.Length; i++)
            {
                if (recognizers[i] == null || !recognizers[i].isActiveAndEnabled) continue;
                if (gestures[i] == null)
                {
                    if ((step * s).sqrMagnitude < recognizers[i].MoveTolerance * recognizers[i].MoveTolerance) continue;
                    gestures[i] = new DragGesture { Phase = ContinuousGesturePhase.Started };
                    recognizers[i].Pick(gestures[i], from);
                    gestures[i].StartSelection = gestures[i].Selection;
                    recognizers[i].Raise(gestures[i]);
                }
                var g = gestures[i];
                recognizers[i].Pick(g, from + step * s);
                g.Phase = ContinuousGesturePhase.Updated;
                recognizers[i].Raise(g);
            }
        }
        for (int i = 0; i < recognizers.Length; i++)
        {
            if (gestures[i] == null || recognizers[i] == null || !recognizers[i].isActiveAndEnabled) continue;
            gestures[i].Phase = ContinuousGesturePhase.Ended;
            recognizers[i].Raise(gestures[i]);
        }
    }
}
