/*
 * Replaces this Image's sprite with the expression sprite of the character's current skin whenever
 * that skin isn't "DefaultSkin"; otherwise the sprite is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class SkinExpressionImage : MonoBehaviour
{
    public string characterId = "Laura";

    void Awake()
    {
        Refresh ();
    }

    public void Refresh()
    {
        if (!string.IsNullOrEmpty (characterId))
        {
            Savegame.CharacterInfo characterInfo;
            ToscanaBlackboard.Instance.savegame.charactersInfo.TryGetValue (characterId, out characterInfo);
            if (characterInfo != null && characterInfo.currentSkin != "DefaultSkin")
            {
                Image imageComponent = GetComponent<Image> ();
                // The current sprite's name picks the expression; the object returned by
                // GetExpressionSprite is destroyed as soon as its child Image's sprite has been
                // copied.
                string spriteName = imageComponent.sprite.name;
                GameObject auxPrefab = Character.GetExpressionSprite (characterId, spriteName);
                imageComponent.sprite = auxPrefab.GetComponentInChildren<Image> ().sprite;
                Destroy(auxPrefab);
            }
        }
    }
}
