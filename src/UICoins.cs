/*
 * Shows a coin count and flies pooled coin effects to the coin icon. With autoUpdates on, enabling
 * starts copying the save game's coins into the label every frame; otherwise only SetCoins changes
 * it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICoins : MonoBehaviour
{
    public Text text;
    public GameObject icon;
    public bool autoUpdates = false;
    
    public    float     animationDuration = 0.6f;
    [Header("Effects")]
    public    GameObject effectCoin;

    Savegame savegame;

    void Awake()
    {
        SetCoins(0);
        savegame = ToscanaBlackboard.Instance.savegame;
    }

    private void OnEnable()
    {
        if (autoUpdates)
        {
            // The loop checks autoUpdates every frame, so clearing the flag ends it.
            StartCoroutine(AutoUpdate());
        }
    }

    private IEnumerator AutoUpdate()
    {
        while (autoUpdates)
        {
            SetCoins(savegame.coins);
            yield return null;
        }
    }

    public void SetCoins(int coins)
    {
        text.text = string.Format("{0}", coins);

    }

    public void CoinsAnimation(Transform origin, Transform destination = null, System.Action _OnDone = null)
    {
        // The callback still runs at once, so a caller waiting on it continues.
        if (effectCoin == null)
        {
            Debug.LogError("UICoins - NO GAMEOBJECT TO MOVE");
            _OnDone?.SafeInvoke();
            return;
        }

        if(destination == null)
        {
            destination = icon.transform;        
        }

        GameObject currentCoin = PoolManager.Get(effectCoin);
        // Placed under this object's parent, 0.2 units right of origin, and flown to destination
        // or, when none is given, to the icon.
        currentCoin.transform.SetParent(transform.parent);
        currentCoin.transform.position = origin.position + Vector3.right * 0.2f;
        currentCoin.transform.localScale = Vector3.one;
        FlyingObject flyingObject = currentCoin.GetComponent<FlyingObject>();
        flyingObject.DoFlyAnimation(destination, _OnDone, false);

    }

}
