/*
 * View for a barrel that holds a special tile. It shows the barrel that matches the starting layer
 * count and the icon of the tile it will spawn. Each hit removes a ring, and destruction shrinks
 * the barrel and spawns a break effect before reporting completion.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.Types;

public class TC_SpawnerSpecialTileRenderer : TC_LayeredBlockerRenderer
{
    [Header(" - SpawnerSpecialTileRenderer - ")]
    public MaterialByTileType[] specialsByType;
    public SpriteRenderer specialImg;
    public SpawnSpecialBarrel[] barrels;

    [Header(" - Metal version - ")]
    public Sprite[] metalVersion;

    [Header("Effects")]
    public GameObject destructionEffect;

    #region struct
    /// <summary>
    /// Pairs a tile type with the icon shown inside the barrel; it is serializable so it can be set
    /// in the inspector.
    /// </summary>
    [System.Serializable]
    public struct MaterialByTileType
    {
        public TileType tileType;
        public Sprite image;
    }
    #endregion

    private SpawnSpecialBarrel currentBarrel;

    public override void SetInitialLayers(int _layers)
    {
        // The barrel whose nLayers equals the starting count becomes current, and all others are
        // hidden. If several match, the last one wins.
        foreach (SpawnSpecialBarrel element in barrels)
        {
            if (element.nLayers == _layers)
            {
                currentBarrel = element;
            }
            else
            {
                element.gameObject.SetActive(false);
            }
        }
    }

    public override void Hit(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
    {
        SoundManager.Instance.PlaySound(SoundEvents.TILE_BARREL_HIT);
        currentBarrel.HideBarrelRing();
        // A hit reports completion at once, with no wait.
        endCallback.SafeInvoke(this);
    }

    public override void DestroyView(object sourceDestroy, bool useEffect, Action<BoardElementComponent> endCallback)
    {
        SoundManager.Instance.PlaySound(SoundEvents.TILE_BARREL_BREAK);

        currentBarrel.HideBarrelRing();
        // The callback is passed to the coroutine and fires about 0.6 s later.
        StartCoroutine(SpawnDestructionEffects(endCallback));
    }

    public void SetSpecialToSpawnImage(TileType _type)
    {
        Sprite newMat = GetMaterialFromTileType(_type);
        if (newMat != null){
            specialImg.sprite = newMat;
        }else{
            Debug.LogError("[TC_SpawnerSpecialTileRenderer] Not configured material for tile type = " + _type);
        }
    }

    public void ActivateMetalBarrel()
    {
        foreach (SpawnSpecialBarrel element in barrels)
        {
            // Ring i gets metalVersion[i] in every barrel, so the sprite array lines up index by
            // index with each barrel's rings.
            for (int i = 0; i < element.rings.Length; i++){

                GameObject spriteRing = element.rings[i];
                if (spriteRing != null){
                    SpriteRenderer renderer = spriteRing.GetComponent<SpriteRenderer>();
                    renderer.sprite = metalVersion[i];
                }
            }
        }
    }

    private IEnumerator SpawnDestructionEffects(Action<BoardElementComponent> _OnDone)
    {
        yield return new WaitForSeconds(0.3f);
        Sequence seq = DOTween.Sequence();
        // Shrinks to zero over 0.2 s. The 0.2 s interval after it only lengthens the sequence;
        // nothing waits on it.
        seq.Append(transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendInterval(0.2f);

        seq.Play();

        GameObject dEffect = Instantiate(destructionEffect);
        dEffect.transform.position = this.transform.position;

        yield return new WaitForSeconds(0.3f);
        // Total time from DestroyView to this callback is 0.3 + 0.3 = 0.6 s.
        _OnDone.SafeInvoke(this);
    }

    private Sprite GetMaterialFromTileType(TileType tileType)
    {
        foreach (MaterialByTileType materialByType in specialsByType)
        {
            if (materialByType.tileType == tileType)
            {
                // Returns the first matching entry, or null if there is none.
                return materialByType.image;
            }
        }
        return null;
    }
}
