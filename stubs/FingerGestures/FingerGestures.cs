// Stand-in for the FingerGestures library: tap and drag recognizers raise their OnGesture event for
// the taps and drags the host delivers (FingerGestures.SimulateTap/SimulateDrag; a drag once it is
// past the recognizer's MoveTolerance), with the object under the finger found by the recognizer's
// ScreenRaycaster (a physics raycast through the cameras).
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public partial struct ScreenRaycastData
{
    public RaycastHit Hit3D;
    public GameObject GameObject => Hit3D.collider != null ? Hit3D.collider.gameObject : null;
}

public abstract partial class Gesture
{
    public GestureRecognizer Recognizer { get; internal set; }
    public Vector2 Position { get; internal set; }
    public Vector2 StartPosition { get; internal set; }
    /// <summary>The object under the finger now, and where the gesture began.</summary>
    public GameObject Selection { get; internal set; }
    public GameObject StartSelection { get; internal set; }
    public ScreenRaycastData Raycast { get; internal set; }
    public RaycastHit Hit => Raycast.Hit3D;
}

public partial class TapGesture : Gesture { }

public partial class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
    public Vector2 DeltaMove { get; internal set; }
    public Vector2 TotalMove => Position - StartPosition;
}

public delegate void GestureEventHandler<T>(T gesture) where T : Gesture;

public abstract partial class GestureRecognizer : MonoBehaviour
{
    /// <summary>The raycaster that picks the gesture's object; by default the one on this object.</summary>
    public ScreenRaycaster Raycaster;
    public float MoveTolerance = 0.5f;

    internal void Pick(Gesture gesture, Vector2 screenPos)
    {
        gesture.Recognizer = this;
        gesture.Position = screenPos;
        if (Raycaster == null) Raycaster = GetComponent<ScreenRaycaster>();
        ScreenRaycastData data = default;
        if (Raycaster != null) Raycaster.Raycast(screenPos, out data);
        gesture.Raycast = data;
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
    /// <summary>The cameras to cast through, in order; none means the main camera.</summary>
    public Camera[] Cameras;
    public LayerMask IgnoreLayerMask;

    public bool Raycast(Vector2 screenPos, out ScreenRaycastData hitData)
    {
        hitData = default;
        var cams = Cameras != null && Cameras.Length > 0 ? Cameras : new[] { Camera.main };
        foreach (var cam in cams)
        {
            if (cam == null || !cam.isActiveAndEnabled) continue;
            if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hitData.Hit3D, Mathf.Infinity, ~IgnoreLayerMask)) return true;
        }
        return false;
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
            var g = new TapGesture { StartPosition = screenPos };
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
                    if ((step * s).magnitude < recognizers[i].MoveTolerance) continue;
                    gestures[i] = new DragGesture { StartPosition = from, Phase = ContinuousGesturePhase.Started };
                    recognizers[i].Pick(gestures[i], from);
                    gestures[i].StartSelection = gestures[i].Selection;
                    recognizers[i].Raise(gestures[i]);
                }
                var g = gestures[i];
                recognizers[i].Pick(g, from + step * s);
                g.DeltaMove = step;
                g.Phase = ContinuousGesturePhase.Updated;
                recognizers[i].Raise(g);
            }
        }
        for (int i = 0; i < recognizers.Length; i++)
        {
            if (gestures[i] == null || recognizers[i] == null || !recognizers[i].isActiveAndEnabled) continue;
            gestures[i].DeltaMove = Vector2.zero;
            gestures[i].Phase = ContinuousGesturePhase.Ended;
            recognizers[i].Raise(gestures[i]);
        }
    }
}
