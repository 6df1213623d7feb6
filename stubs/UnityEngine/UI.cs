// Stand-in for Unity's UI (UnityEngine.UI) and its RectTransform: the components keep their state
// as plain data; InputField takes typed text.
using System;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        /// <summary>Nothing is laid out: a rect has no size until the game or the start gives it one.</summary>
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        internal void CopyRect(RectTransform o)
        {
            sizeDelta = o.sizeDelta; anchorMin = o.anchorMin; anchorMax = o.anchorMax; pivot = o.pivot;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
    }

    public partial class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public partial class MaskableGraphic : Graphic { }

    public partial class Text : MaskableGraphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public int resizeTextMinSize { get; set; } = 10;
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public partial class Button : Selectable { }

    public partial class InputField : Selectable
    {
        /// <summary>
        /// Only two of Unity's content types exist here, and typed text is not checked against
        /// either of them, unlike Unity's InputField.
        /// </summary>
        public enum ContentType { Standard, IntegerNumber }
        string value = "";
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public ContentType contentType { get; set; }
        public bool isFocused { get; private set; }
        public string text
        {
            get => value;
            set
            {
                var v = value ?? "";
                if (v == this.value) return;
                this.value = v;
                if (textComponent != null) textComponent.text = v;
                if (placeholder != null) placeholder.enabled = v.Length == 0;
            }
        }
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;
        /// <summary>What a player types: the text is set and editing ends.</summary>
        internal void Type(string t) { ActivateInputField(); text = t; DeactivateInputField(); }
    }

    public abstract partial class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }
    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }
    public partial class CanvasScaler : UIBehaviour
    {
    }
    public partial class GraphicRaycaster : UIBehaviour { }
    public partial class Shadow : UIBehaviour { public Color effectColor { get; set; } = Color.black; public Vector2 effectDistance { get; set; } = new Vector2(1, -1); }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }
    public enum FontStyle { Normal, BoldAndItalic }
    [Serializable]
    public partial class RectOffset
    {
        public int top;
        public RectOffset() { }
    }
}
