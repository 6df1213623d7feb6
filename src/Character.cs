using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character of the story: its id is the asset's name. Its name is the texts table's
/// "{ID}_NAME", or the name the player gave it; its portraits are the sprites
/// "CharacterExpressions/{id}/{skin}/{expression}" of the skin it wears.
/// </summary>
public class Character : ScriptableObject
{
    public Color bubbleColor = Color.white;

    public string Identifier
    {
        get { return name; }
    }

    public string Name
    {
        get { return GetName(name); }
    }

    /// <summary>The name shown for the character: the one the player gave it, if any.</summary>
    public static string GetName(string _id)
    {
        return PlayerPrefs.GetString(NameKey(_id), LocalizationManager.Instance.GetText(_id.ToUpperInvariant() + "_NAME"));
    }

    public static void SetName(string _id, string _name)
    {
        PlayerPrefs.SetString(NameKey(_id), _name);
        PlayerPrefs.Save();
    }

    static string NameKey(string _id)
    {
        return "CharacterName_" + _id;
    }

    /// <summary>
    /// A new portrait object, named after the expression, showing that expression in the skin the
    /// character wears.
    /// </summary>
    public static GameObject GetExpressionSprite(string _id, string _expression)
    {
        Savegame.CharacterInfo info;
        ToscanaBlackboard.Instance.savegame.charactersInfo.TryGetValue(_id, out info);
        var skin = info != null ? info.currentSkin : "DefaultSkin";
        var portrait = new GameObject(_expression);
        portrait.AddComponent<RectTransform>();
        portrait.AddComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("CharacterExpressions/{0}/{1}/{2}", _id, skin, _expression));
        return portrait;
    }
}
