// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin) and the
// old GUIText component: nothing is drawn; the text of every control of an OnGUI pass is recorded
// for the host, and a button whose label the host clicked, or a placed button under a point the
// host touched, returns true in the next pass, as a slider returns the value the host typed for it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One OnGUI pass a frame: the labels drawn, and the click the host queued for it.</summary>
    internal static partial class GUIPass
    {
        internal static List<string> drawn = new List<string>(), last = new List<string>();
        internal static List<string> queuedClicks = new List<string>(), clicks = new List<string>();
        internal static List<Vector2> queuedPoints = new List<Vector2>(), points = new List<Vector2>();
        internal static List<(string label, float value)> queuedValues = new List<(string, float)>(), values = new List<(string, float)>();

        internal static void Begin() { drawn = new List<string>(); clicks = queuedClicks; queuedClicks = new List<string>(); points = queuedPoints; queuedPoints = new List<Vector2>(); values = queuedValues; queuedValues = new List<(string, float)>(); }
        internal static void End() { last = drawn; clicks.Clear(); points.Clear(); values.Clear(); }

        internal static void Draw(string label) { if (!string.IsNullOrEmpty(label)) drawn.Add(label); }

        /// <summary>Records a clickable control; true once for each click the host gave its label.</summary>
        internal static bool Clicked(string label)
        {
            Draw(label);
            return clicks.Remove(label);
        }

        /// <summary>A slider: the value the host typed for the label drawn just before it (a label that begins with the one typed), kept within its range.</summary>
        internal static float Slider(float value, float leftValue, float rightValue)
        {
            int i = drawn.Count == 0 ? -1 : values.FindIndex(v => drawn[drawn.Count - 1].StartsWith(v.label));
            if (i < 0) return value;
            value = values[i].value;
            values.RemoveAt(i);
            return Mathf.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
        }

        /// <summary>A button placed on the screen: clicked by its label, or by a touch inside it (GUI rects run from the top-left).</summary>
        internal static bool Clicked(string label, Rect position)
        {
            if (Clicked(label)) return true;
            int i = points.FindIndex(p => position.Contains(new Vector2(p.x, Screen.height - p.y)));
            if (i < 0) return false;
            points.RemoveAt(i);
            return true;
        }
    }

    public static partial class Host
    {
        /// <summary>A touch at a screen point, answered in the next OnGUI pass by the placed button under it.</summary>
        public static void ClickGUIAt(Vector2 screenPoint) => GUIPass.queuedPoints.Add(screenPoint);

        /// <summary>A value for the OnGUI slider after the label that begins with that text, set in the next OnGUI pass. Returns an error, or null.</summary>
        public static string TypeGUI(string label, string value)
        {
            if (!GUIPass.last.Exists(l => l.StartsWith(label))) return $"no OnGUI control labelled {label}";
            if (!float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)) return $"{value} is not a number";
            GUIPass.queuedValues.Add((label, number));
            return null;
        }
    }

    public partial class GUIContent
    {
        public string text;
        public GUIContent(string text, Texture image) { this.text = text; }
    }

    public partial class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public partial class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public sealed partial class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public sealed partial class GUILayoutOption
    {
        internal readonly float value;
        internal GUILayoutOption(float value) { this.value = value; }
    }

    public static partial class GUI
    {
        static GUISkin skinValue;
        public static GUISkin skin { get => skinValue != null ? skinValue : (skinValue = ScriptableObject.CreateInstance<GUISkin>()); }
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;

        public static void Label(Rect position, string text) => GUIPass.Draw(text);
        public static void Label(Rect position, string text, GUIStyle style) => GUIPass.Draw(text);
        public static void Box(Rect position, string text, GUIStyle style) => GUIPass.Draw(text);
        public static void Box(Rect position, Texture image, GUIStyle style) { }
        public static bool Button(Rect position, string text) => GUIPass.Clicked(text, position);
        public static bool Button(Rect position, string text, GUIStyle style) => GUIPass.Clicked(text, position);
    }

    /// <summary>Layout groups only nest; each control is recorded in the order it is laid out.</summary>
    public static partial class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(minWidth);

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options) => GUIPass.Draw(text);
        public static void Box(string text, params GUILayoutOption[] options) => GUIPass.Draw(text);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUIPass.Draw(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUIPass.Clicked(text);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUIPass.Clicked(content.text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUIPass.Clicked(text) ? !value : value;
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUIPass.Slider(value, leftValue, rightValue);
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            int result = selected;
            for (int i = 0; i < texts.Length; i++) if (GUIPass.Clicked(texts[i])) result = i;
            return result;
        }
    }

    /// <summary>The old on-screen text component.</summary>
    public partial class GUIText : Behaviour
    {
    }
}
