using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Small helpers the scene and prefab builders use to lay out objects as the editor would.
    /// A scene's roots are built inactive and activated together at the end, so that every object
    /// and inspector field is in place before the first Awake, as when Unity loads a scene.
    /// </summary>
    public static class Build
    {
        private static readonly List<GameObject> roots = new List<GameObject>();

        public static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        public static void ActivateRoots()
        {
            var list = new List<GameObject>(roots);
            roots.Clear();
            foreach (var go in list) go.SetActive(true);
        }

        public static GameObject Child(Transform parent, string name, bool active = true, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>Stretches the object's rect over its parent's, as a full-screen overlay is laid out.</summary>
        public static GameObject FullScreen(GameObject go)
        {
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            return go;
        }

        public static Camera Camera()
        {
            var cam = Root("Main Camera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            return cam.AddComponent<Camera>();
        }

        public static GameObject EventSystem()
        {
            var es = Root("EventSystem");
            es.AddComponent<EventSystem>();
            es.AddComponent<StandaloneInputModule>();
            return es;
        }

        public static GameObject Canvas(Transform parent, string name)
        {
            var go = parent == null ? Root(name) : Child(parent, name);
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasScaler>();
            go.AddComponent<GraphicRaycaster>();
            return go;
        }

        /// <summary>A UI label; with a key, LocalizedText fills it from the texts table.</summary>
        public static Text Label(Transform parent, string name, string text, string key = null)
        {
            var label = Child(parent, name).AddComponent<Text>();
            label.text = text ?? string.Empty;
            if (key != null) label.gameObject.AddComponent<LocalizedText>().key = key;
            return label;
        }

        public static GameObject Button(Transform parent, string name, string labelKey = null)
        {
            var go = Child(parent, name);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<UIButtonClick>();
            if (labelKey != null) Label(go.transform, "Label", null, labelKey);
            return go;
        }

        /// <summary>Adds an Animation with clips of the given names and lengths (in seconds).</summary>
        public static Animation Clips(GameObject go, params (string name, float length)[] clips)
        {
            var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            animation.playAutomatically = false;
            foreach (var (clipName, length) in clips)
            {
                animation.AddClip(new AnimationClip { length = length }, clipName);
            }
            return animation;
        }
    }
}
