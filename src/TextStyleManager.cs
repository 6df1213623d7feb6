/*
 * Applies named font, color and optional shadow styles to UI Text. TextStyle looks its styleName
 * up in the TextStyleManager held by a prefab loaded lazily from Resources, and copies the first
 * matching definition onto its Text and Shadow components on Awake or whenever ApplyStyle is
 * called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextStyle : MonoBehaviour {

    [HideInInspector] public string styleName;

    Text myText;
    Shadow myShadow;

    void Awake()
    {
        ApplyStyle();
    }

    public void ApplyStyle()
    {
        // An empty name skips styling, and a name with no matching definition also leaves the Text
        // unchanged.
        if(styleName != string.Empty)
        {
            TextStyleManager.StyleDefinition style = TextStyleManager.Instance.FindStyleWithName(styleName);
            if(style != null)
            {
                if(myText == null)
                    myText = GetComponent<Text>();

                myText.font = style.font;
                myText.color = style.textColor;

                // Apply the shadow if enabled
                if(style.shadowColor.a > 0)
                {
                    // A shadow alpha of zero, the StyleDefinition default, adds no shadow and
                    // leaves any existing Shadow as it was; otherwise an existing Shadow is reused
                    // before one is added.
                    myShadow = GetComponent<Shadow>();
                    if(myShadow == null)
                        myShadow = gameObject.AddComponent<Shadow>();

                    myShadow.effectColor = style.shadowColor;
                    myShadow.effectDistance = style.shadowOffset;
                }
            }
        }
    }

}

public class TextStyleManager : MonoBehaviour
{
    [System.Serializable]
    public class StyleDefinition
    {
        public string name;
        public Font font;
        public Color textColor;
        public Vector2 shadowOffset;
        public Color shadowColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    }

    public StyleDefinition[] textStyles;

    static TextStyleManager instance = null;
    public static TextStyleManager Instance
    {
        get
        {
            if (instance == null)
            {
                // The component is read from the loaded prefab asset itself, which is not
                // instantiated into the scene.
                GameObject holder = Resources.Load<GameObject>("TextStyleManager");
                instance = holder.GetComponent<TextStyleManager>();
            }
            return instance;
        }
    }

    public int IndexOfStyle(string name)
    {
        int idx = -1;
        // Linear search where the first definition with the name wins, so later duplicates are
        // never reached; returns -1 when none matches.
        for (int i = 0; i < textStyles.Length; i++)
        {
            StyleDefinition style = textStyles[i];
            if (style.name == name)
            {
                idx = i;
                break;
            }
        }
        return idx;
    }

    public StyleDefinition FindStyleWithName(string name)
    {
        StyleDefinition style = null;
        int idx = IndexOfStyle(name);
        if (idx != -1)
        {
            style = textStyles[idx];
        }
        return style;
    }
}
