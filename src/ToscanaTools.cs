using UnityEngine;
using System.Collections.Generic;
using Pelmelio.Core;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class ToscanaTools : MonoBehaviour {

    public static List<T> FindObjectsOfTypeInScene<T>()
    {
        var list = new List<T>();
        // Only loaded scenes are searched. Passing true also includes inactive children.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (!scene.isLoaded)
            {
                continue;
            }
            var gameObjects = scene.GetRootGameObjects();

            foreach (var go in gameObjects)
            {
                list.AddRange(go.GetComponentsInChildren<T>(true));
            }
        }
        return list;
    }

    /// <summary>
    /// Converts from the current layer to the desired one. Hypothetically, it 
    /// should position the new point to be exactly where we were before, but
    /// on the new layer
    /// </summary>
    /// <returns>The position between layers.</returns>
    /// <param name="_position">Position on the current layer camera</param>
    /// <param name="_currentLayer">Current layer</param>
    /// <param name="_desiredLayer">Layer to convert to</param>
    /// <param name="_dist">Optional: The distance from the camera we want the point to be</param>
    public static Vector3 ConvertPositionBetweenLayers(Vector3 _position,
        string _currentLayer, string _desiredLayer, float _dist = 0.0f)
    {
        // First, get the camearas of the given layers
        Camera[] cameras = Object.FindObjectsOfType<Camera>();
        Camera currentCamera = null;
        Camera desiredCamera = null;

        foreach(var cam in cameras)
        {
            if(cam.enabled)
            {
                // Unlike the check for the desired camera, a disabled camera is skipped when
                // looking for the current layer's camera.
                if((cam.cullingMask & 1 << LayerMask.NameToLayer(_currentLayer)) != 0)
                {
                    // Only one camera should be assigned to the current layer
                    if(currentCamera != null)
                        Debug.LogError("There are two cameras with layer " + _currentLayer);

                    currentCamera = cam;
                }
            }

            // The desired camera may be disabled. If several cameras match, the last one found
            // wins.
            if((cam.cullingMask & 1 << LayerMask.NameToLayer(_desiredLayer)) != 0)
            {
                // Only one camera should be assigned to the desired layer
                if(desiredCamera != null)
                    Debug.LogError("There are two cameras with layer " + _desiredLayer);

                desiredCamera = cam;
            }
        }

        // From the currentCamera, map the point _position to the screenspace on that camera
        return ConvertPositionBetweenCameras(_position, currentCamera, desiredCamera, _dist);
    }

    public static Vector3 ConvertPositionBetweenCameras(Vector3 _position, 
        Camera _currentCamera, Camera _desiredCamera, float _dist)
    {
        // With no current camera, the screen point stays (0,0) and maps to the bottom-left corner
        // of the desired camera.
        Vector3 screenPosition = new Vector3();
        if (_currentCamera != null)
        {
            screenPosition = _currentCamera.WorldToScreenPoint(_position);
        }

        // Screen z is replaced by _dist, so the result lies _dist units in front of the desired
        // camera; the default 0 puts it on the camera plane.
        screenPosition.z = _dist;

        if (_desiredCamera != null)
        {
            return _desiredCamera.ScreenToWorldPoint(screenPosition);
        }

        // With no desired camera, the origin is returned rather than null.
        return Vector3.zero;
    }

    /// <summary>
    /// Moves transform to the given position on a curve
    /// </summary>
    /// <param name="objectToMove">Object we want to move</param>
    /// <param name="finalPosition">World Position we want the object to end up in</param>
    /// <param name="_onDone">Action to perform when the move is done</param>
    public static DG.Tweening.Tweener MoveTweenActionWithPath(Transform objectToMove, Vector3 finalPosition, float animDuration, float curveOffset = 1.5f, float middlePointPos = 0.5f, System.Action _onDone = null)
    {
        Vector3 startPos = objectToMove.position;
        Vector3 endPos = finalPosition;

        // middlePointPos 0.5 places the control point halfway between start and end before it is
        // offset.
        Vector3 middlePoint = Vector3.Lerp(startPos, endPos, middlePointPos);
        // Pushes the control point sideways along the normalised (y,x) of the midpoint itself, not
        // the path's perpendicular. Example: a midpoint of (2,0) with offset 1.5 moves to
        // (2,-1.5).
        middlePoint -= new Vector3(middlePoint.y, middlePoint.x, middlePoint.z).normalized * curveOffset;
        // Also pulls the control point one unit toward the camera on z, so the moving object
        // passes in front of others.
        middlePoint -= Vector3.forward * 1.0f;

        Vector3[] points = new Vector3[]
        {startPos, middlePoint, endPos};

        var tweenParams = new TweenParams();
        tweenParams.OnComplete(() => 
            {
                _onDone.SafeInvoke();
            }
        );
          
        // Catmull-Rom path with a resolution of 10 through start, bent midpoint and end.
        return objectToMove.DOPath(points, animDuration, PathType.CatmullRom,
            PathMode.Full3D, 10).
            SetAs(tweenParams);
    }

    /// <summary>
    /// Evaluates, at x, the parabola through three points; the p.x values must all differ or the
    /// result is division by zero. Example: (0,0),(1,1),(2,4) gives x*x.
    /// </summary>
    public float Parabola(Vector2 p1, Vector2 p2, Vector2 p3, float x)
    {
        float a = -(p1.x * p1.x) + (p2.x * p2.x);
        float b = -p1.x + p2.x;
        float c = -p1.y + p2.y;
        float d = -(p2.x * p2.x) + (p3.x * p3.x);
        float e = -p2.x + p3.x;
        float f = -p2.y + p3.y;
        float m1 = -(e / b);
        float a2 = m1 * a + d;
        float b2 = m1 * c + f;
        float A = b2 / a2;
        float B = (c - a * A) / b;
        float C = p1.y - A * (p1.x * p1.x) - B * p1.x;

        return A * x * x + B * x + C;
    }

    public static void CenterSceneViewCamera(Vector3 pos)
    {
    }

    public static string GetSoundEvent(string sEvent)
    {
        // Returns the text after the last '/'; a string with no '/' is returned whole.
        string[] _split = sEvent.Split('/');
        return _split[_split.Length-1];
    }
    
}
