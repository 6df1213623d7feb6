// The stand-in's host interface: what the Unity player does around the game. The start registers
// its scene builders and assets here, boots the first scene, runs frames, and passes on a player's
// input (clicks, drags, keys, typed text, screen size) as the EventSystem, Input and the mouse
// events (OnMouseDown/OnMouseUp to the collider under the pointer) would, and clicks on OnGUI buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static bool quitRequested;
        internal static GameObject pointerTarget, mouseTarget;

        public static bool QuitRequested => quitRequested;

        public static void Configure(string dataFolder, int seed, bool debugBuild)
        {
            Application.dataFolder = dataFolder;
            PlayerPrefs.Reset();
            Random.InitState(seed);
            Debug.isDebugBuild = debugBuild;
        }

        public static void SetResourcesFolder(string folder) => Resources.folder = folder;
        public static void SetLogOutput(Action<string> output) => Debug.output = output;
        public static void RegisterScene(string name, Action build) => Engine.sceneBuilders.Add((name, build));
        public static void RegisterResource(string path, Func<Object> factory) => Resources.Register(path, factory);

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods around the first scene's load, as the player does.</summary>
        public static void Boot(string firstScene)
        {
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            Engine.LoadSceneNow(firstScene, LoadSceneMode.Single);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            var game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
            if (game == null) return;
            foreach (var t in game.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    bool after = a != null && a.loadType != RuntimeInitializeLoadType.BeforeSceneLoad && a.loadType != RuntimeInitializeLoadType.SubsystemRegistration && a.loadType != RuntimeInitializeLoadType.AfterAssembliesLoaded && a.loadType != RuntimeInitializeLoadType.BeforeSplashScreen;
                    if (a != null && after == (when == RuntimeInitializeLoadType.AfterSceneLoad)) m.Invoke(null, null);
                }
        }

        public static void Frame() => Engine.RunFrame();
        /// <summary>Before the screen is drawn: objects not yet started run Start and destroyed ones go, as Unity renders a scene only after its Start and its Destroys.</summary>
        public static void Render()
        {
            Engine.RunStarts();
            Engine.DestroyQueued();
        }
        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.FrameLength));
            for (int i = 0; i < frames && !quitRequested; i++) Engine.RunFrame();
        }

        public static void Quit()
        {
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>(true)) Engine.CallMessage(mb, "OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        /// <summary>The active object with that name or path ending; the newest one where several match.</summary>
        static GameObject FindActive(string nameOrPath)
        {
            GameObject found = null;
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy && (go.name == nameOrPath || (nameOrPath.Contains("/") && Engine.PathEndsWith(go.transform, nameOrPath))))
                    found = go;
            return found;
        }

        static string Blocked(GameObject go)
        {
            if (EventSystem.current == null) return "no EventSystem in the scene";
            return null;
        }

        static Vector2 ScreenPositionOf(GameObject go)
        {
            if (go.transform is RectTransform) return go.transform.position;
            var cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
        }

        /// <summary>What a press on the object lands on, as the EventSystem's raycast finds it: the topmost active
        /// raycast target drawn above it that covers it (a Graphic stretched over its parent, full-screen, or one
        /// whose rect holds the object's position: the stand-in lays nothing else out), or else the object.</summary>
        static GameObject Covering(GameObject go)
        {
            var hit = go;
            bool above = false;
            var point = ScreenPositionOf(go);
            foreach (var t in DrawOrder(go.transform.root))
            {
                if (t == go.transform) above = true;
                else if (above && t is RectTransform r && (r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one || Holds(r, point))
                    && t.GetComponent<UI.Graphic>() is UI.Graphic g && g.isActiveAndEnabled && g.raycastTarget && Blocked(t.gameObject) == null) hit = t.gameObject;
            }
            return hit;
        }

        /// <summary>Whether the rect, placed by its position, pivot and size (none until it is given one), holds the point.</summary>
        static bool Holds(RectTransform r, Vector2 point)
        {
            Vector2 size = Vector3.Scale(r.sizeDelta, r.lossyScale);
            var min = (Vector2)r.position - new Vector2(r.pivot.x * size.x, r.pivot.y * size.y);
            return point.x >= min.x && point.y >= min.y && point.x < min.x + size.x && point.y < min.y + size.y;
        }

        static IEnumerable<Transform> DrawOrder(Transform t) => new[] { t }.Concat(t.children.SelectMany(DrawOrder));

        /// <summary>The object whose collider is under the screen point, through the cameras from the topmost, as Unity finds it for OnMouseDown.</summary>
        static GameObject ColliderAt(Vector2 pos)
        {
            foreach (var cam in Object.FindObjectsOfType<Camera>())
                if (Physics.Raycast(cam.ScreenPointToRay(pos), out var hit, Mathf.Infinity, cam.cullingMask)) return hit.collider.gameObject;
            return null;
        }

        static PointerEventData Press(GameObject named, out string error)
        {
            error = Blocked(named);
            if (error != null) return null;
            var go = Covering(named);
            pointerTarget = go;
            // The finger down is also the mouse button's, as Unity simulates a mouse with touches.
            Input.PressKey(KeyCode.Mouse0);
            var pos = ScreenPositionOf(named);
            mouseTarget = ColliderAt(pos);
            if (mouseTarget != null) mouseTarget.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            var data = new PointerEventData(EventSystem.current)
            {
                position = pos, pressPosition = pos, eligibleForClick = true,
            };
            var press = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = press ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            return data;
        }

        static void Release(PointerEventData data)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(pointerTarget);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            if (data.dragging && data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            if (mouseTarget != null) mouseTarget.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
            pointerTarget = mouseTarget = null;
        }

        /// <summary>A finger press and release on the active object, through the EventSystem. Returns an error, or null.</summary>
        public static string Click(string name) => PressFor(name, 0f);
        public static string LongPress(string name, float seconds = 1f) => PressFor(name, seconds);

        static string PressFor(string name, float seconds)
        {
            var go = FindActive(name);
            if (go == null) return $"no active object named {name}";
            var data = Press(go, out var error);
            if (data == null) return error;
            Wait(Math.Max(seconds, Time.FrameLength));
            Release(data);
            return null;
        }

        /// <summary>A press on the object, a drag by (dx, dy) screen pixels over several frames, and a release.</summary>
        public static string Drag(string name, float dx, float dy)
        {
            var go = FindActive(name);
            if (go == null) return $"no active object named {name}";
            var data = Press(go, out var error);
            if (data == null) return error;
            int threshold = EventSystem.current.pixelDragThreshold;
            const int steps = 10;
            var step = new Vector2(dx / steps, dy / steps);
            for (int i = 0; i < steps; i++)
            {
                Engine.RunFrame();
                data.delta = step;
                data.position += step;
                // The drag begins once the pointer is past the EventSystem's drag threshold, as in Unity.
                if (!data.dragging && (data.position - data.pressPosition).sqrMagnitude >= threshold * threshold)
                {
                    data.dragging = true;
                    data.eligibleForClick = false;
                    if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                }
                if (data.dragging && data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
            Engine.RunFrame();
            Release(data);
            return null;
        }

        /// <summary>A click on the OnGUI button (or toggle) with that label, answered in the next OnGUI pass. Returns an error, or null.</summary>
        public static string ClickGUI(string label)
        {
            if (!GUIPass.last.Contains(label)) return $"no OnGUI control labelled {label}";
            GUIPass.queuedClicks.Add(label);
            return null;
        }
        /// <summary>The text of every OnGUI label, box and button drawn in the last frame, in drawing order.</summary>
        public static IReadOnlyList<string> GUILabelsDrawn => GUIPass.last;

        public static void Key(KeyCode key) => Input.PressKey(key);

        public static void Resize(int width, int height)
        {
            Screen.width = width; Screen.height = height;
            Screen.orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }

        public static string Type(string name, string text)
        {
            var go = FindActive(name);
            if (go == null) return $"no active object named {name}";
            var field = go.GetComponentInChildren<UI.InputField>();
            if (field == null) return $"{name} has no InputField";
            field.Type(text);
            return null;
        }

        /// <summary>The path of an object from its root, as "Root/Child/Leaf".</summary>
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

}
