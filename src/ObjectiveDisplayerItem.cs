/*
 * One objective slot: shows the thumbnail of the goal element, the amount left, and a check mark
 * once that amount is zero or below. Assigning BoardElement reloads the icon only when the element
 * actually changes. UpdateDisplay redraws only when the text would change, and when animated it
 * plays a sound and a punch-scale.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveDisplayerItem : MonoBehaviour
{
    public Text count;
    public Image tileSprite;
    public Image checkSprite;

    private Tweener displayTween;

    private Match3BoardElement boardElement;
    public Match3BoardElement BoardElement
    {
        get
        {
            return boardElement;
        }
        set
        {
            if (boardElement != value)
            {
                boardElement = value;
                UpdateTileSprite();
            }
        }
    }

    void Awake()
    {
        // Awake replaces the inspector references with children found by name, so "Check" and
        // "Icon" children must exist.
        count = GetComponentInChildren<Text>(true);
        checkSprite = transform.Find("Check").GetComponent<Image>();
        tileSprite = transform.Find("Icon").GetComponent<Image>();
        UpdateTileSprite();
    }

    private void UpdateTileSprite()
    {
        if (boardElement != null && tileSprite != null)
        {
            if (boardElement.view != null)
            {
                // A live view must be a TC_TileView; with no live view, the icon comes from the
                // prefab loaded from viewPrefab, which must carry a TC_View.
                tileSprite.sprite = (boardElement.view as TC_TileView).thumbnail;
            }
            else if (boardElement.viewPrefab != null)
            {
                GameObject go = AssetPath.Load<GameObject>(boardElement.viewPrefab);
                tileSprite.sprite = go.GetComponent<TC_View>().thumbnail;
            }
        }
    }

    public void UpdateDisplay(int amount, bool animated = false)
    {
        // Comparing the text means that repeating the same amount plays no sound and starts no
        // animation.
        if (count.text != amount.ToString())
        {
            if (animated)
            {
                // A new punch starts only when none is playing, so quick updates do not stack
                // scale tweens.
                if (displayTween == null || !displayTween.IsActive() || !displayTween.IsPlaying())
                {
                    SoundManager.Instance.PlaySound(SoundEvents.TILE_OBJECTIVE_GOAL);
                    displayTween = GetComponent<RectTransform>().DOPunchScale(Vector3.one * 0.2f, 0.3f, 1, 0.1f);
                }
            }
            count.text = amount.ToString();
            count.gameObject.SetActive(amount > 0);
            checkSprite.gameObject.SetActive(amount <= 0);
            // Because of the text check above, this sound plays once when the amount becomes
            // exactly 0, not on later calls with 0.
            if (amount == 0)
            {
                SoundManager.Instance.PlaySound(SoundEvents.TILE_OBJECTIVE_GOAL_COMPLETE);
            }
        }
    }
}
