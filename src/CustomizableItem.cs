using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// An item of the map that the player repairs and dresses. Each child of rendererPivot is one skin,
/// child i being skin i; a skin costs coins. The chosen skin is kept in the savegame under the
/// item's name; an item with no chosen skin is not repaired yet and shows no skin.
/// </summary>
public class CustomizableItem : MonoBehaviour
{
    public Transform rendererPivot;
    public int[] costs = new int[0];
    public Sprite[] previews = new Sprite[0];
    public float skinChangeTime = 0.3f;

    /// <summary>The skin on show, which in the edit state may be a preview; -1 for none.</summary>
    public int DisplayingRendererIdx { get; private set; } = -1;

    /// <summary>The chosen skin; -1 while the item is not repaired.</summary>
    public int SelectedSkinIdx
    {
        get
        {
            int idx;
            return ToscanaBlackboard.Instance.savegame.itemSkins.TryGetValue(name, out idx) ? idx : -1;
        }
    }

    public bool IsRepaired
    {
        get { return SelectedSkinIdx >= 0; }
    }

    public bool HasMultipleSkins
    {
        get { return rendererPivot.childCount > 1; }
    }

    void Awake()
    {
        UpdateSkin(SelectedSkinIdx, false);
    }

    public int Cost(int _idx)
    {
        return _idx >= 0 && _idx < costs.Length ? costs[_idx] : 0;
    }

    public Sprite GetSkinPreview(int _idx)
    {
        return _idx >= 0 && _idx < previews.Length ? previews[_idx] : null;
    }

    /// <summary>The chosen skin is owned already; another one needs its cost in coins.</summary>
    public bool CanPurchaseSkin(int _idx)
    {
        return _idx == SelectedSkinIdx || ToscanaBlackboard.Instance.savegame.coins >= Cost(_idx);
    }

    /// <summary>Shows the skin (none for -1) without choosing it; animated, the item pops.</summary>
    public void UpdateSkin(int _idx, bool _animated)
    {
        DisplayingRendererIdx = _idx;
        rendererPivot.gameObject.SetActive(_idx >= 0);
        for (int i = 0; i < rendererPivot.childCount; i++)
        {
            rendererPivot.GetChild(i).gameObject.SetActive(i == _idx);
        }
        if (_animated && _idx >= 0)
        {
            rendererPivot.DOPunchScale(Vector3.one * 0.2f, skinChangeTime);
        }
    }

    /// <summary>
    /// Chooses the skin and saves it. A skin other than the chosen one is paid in coins unless it
    /// is free. _onDone runs once the skin shows (after the pop when animated).
    /// </summary>
    public void SelectSkin(int _idx, bool _animated, Action _onDone = null, bool _free = false, bool _playSound = true)
    {
        var savegame = ToscanaBlackboard.Instance.savegame;
        if (!_free && _idx != SelectedSkinIdx)
        {
            savegame.coins -= Cost(_idx);
        }
        savegame.itemSkins[name] = _idx;
        savegame.Save();

        UpdateSkin(_idx, _animated);
        if (_playSound)
        {
            SoundManager.Instance.PlaySound(SoundEvents.MAP_OPEN_BOX);
        }

        if (_animated)
        {
            this.DoAfterSeconds(skinChangeTime, _onDone);
        }
        else
        {
            _onDone.SafeInvoke();
        }
    }
}
