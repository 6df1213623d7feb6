/*
 * A button for one powerup type that shows its icon and remaining amount and selects the powerup
 * through PowerUpsController. StartPowerup starts a looping bounce, stores the callback and
 * selects the powerup. Controller events carrying this powerup's id stop the bounce, and the
 * finished event also runs the stored callback and refreshes the label. The bounce tween doubles
 * as the in-use flag, so stopping it is what lets CanUsePowerup return true again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Pelmelio.Core;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.PowerUps;
using Pelmelio.Core.Utils;
using System;

public class GamePowerupButton : MonoBehaviour
{
    public PowerupType powerupType;

    public Image powerupIcon;

    public Text remainingAmountLabel;

    /// <summary>
    /// Non-null exactly while the selection bounce runs; IsUsingPowerup reads it.
    /// </summary>
    public Tweener powerupBounce;

    private PowerUpsController powerUpsController;

    private System.Action executionCallback;

    public AbstractPowerUp powerup { get; private set; }

    public bool IsUsingPowerup
    {
        get
        {
            return powerupBounce != null;
        }
    }

    private string AmountString
    {
        get
        {
            // Shows "+" instead of a zero count.
            return powerup.Amount > 0 ? powerup.Amount.ToString() : "+";
        }
    }

    protected void Awake()
    {
        powerUpsController = Singleton<ControllerManager>.Instance.GetController<PowerUpsController>();
        powerUpsController.OnPowerUpFinished += PowerUpsControllerOnOnPowerUpFinished;
        powerUpsController.OnPowerUpDeselected += PowerUpsControllerOnOnPowerUpDeselected;

        powerup = PowerUpsSet.Instance.GetPrefabByPowerUpType(powerupType);

        // Missing or locked powerups remove their button; Destroy takes effect at the end of the
        // frame, so the rest of Awake still runs.
        if (powerup == null || powerup.IsUnlocked == false)
        {
            Destroy(gameObject);
        }

        remainingAmountLabel = GetComponentInChildren<Text>();
        // The icon must be a direct child named "Icon".
        powerupIcon = transform.Find("Icon").GetComponent<Image>();
    }

    protected void Start()
    {
        UpdateUI();
    }

    private void OnDestroy()
    {
        if (powerUpsController != null)
        {
            powerUpsController.OnPowerUpFinished -= PowerUpsControllerOnOnPowerUpFinished;
            powerUpsController.OnPowerUpDeselected -= PowerUpsControllerOnOnPowerUpDeselected;
        }
    }

    private void UpdateUI()
    {
        remainingAmountLabel.text = AmountString;
        powerupIcon.sprite = powerup.icon;
    }

    private void Update()
    {
        remainingAmountLabel.text = AmountString;
    }

    public bool CanUsePowerup() {
        // Not allowed while this button's bounce runs or while StabilityChecker reports the board
        // as unstable.
        return !IsUsingPowerup && Singleton<StabilityChecker>.Instance.IsStable();
    }

    private void StartAnimation()
    {
        TweenParams p = new TweenParams().SetLoops(-1, LoopType.Yoyo);

        // EndAnimation turns UIButtonClickScale back on only when a bounce was running.
        GetComponent<UIButtonClickScale> ().enabled = false; // setting scale manually

        powerupBounce = transform.DOScale(Vector3.one * 1.2f, 0.6f).SetAs(p);
    }

    private void EndAnimation()
    {
        if (powerupBounce != null)
        {
            // Kill(false) stops the tween without completing it, so the scale is reset to one
            // explicitly below.
            powerupBounce.Kill(false);
            powerupBounce = null;
            GetComponent<UIButtonClickScale> ().enabled = true;
        }

        transform.localScale = Vector3.one;
    }

    public void StartPowerup(Action onPowerupExecuted)
    {
        StartAnimation();
        executionCallback = onPowerupExecuted;

        powerUpsController.SelectPowerUp(powerup.id, true);
    }

    private void PowerUpsControllerOnOnPowerUpFinished(string _powerup)
    {
        if (_powerup == powerup.id && !IsUsingPowerup)
        {
            executionCallback.SafeInvoke();
            UpdateUI();
            EndAnimation();
        }
    }

    private void PowerUpsControllerOnOnPowerUpDeselected(string _powerup)
    {
        if (_powerup == powerup.id)
        {
            EndAnimation();
        }
    }

    public void CancelPowerup()
    {
        if (!powerUpsController.IsRunningPowerUp(powerup.id))
        {
            // A powerup that is already executing is left to finish; only one that is selected but
            // not yet running is deselected.
            powerUpsController.DeselectPowerUp(powerup.id);
        }
    }
}
