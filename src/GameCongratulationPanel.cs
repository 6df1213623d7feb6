/*
 * Drives the end-of-level reward panel. Initialize shows the panel with its coin and star counters
 * set back to their values before the reward. DoCoinsAnimation then counts the level's coins down
 * on the label in chunks, while flying coin effects count the total back up. DoMainRewardAnimation
 * flies a star to the star counter in normal games and triggers the key reward's exit otherwise.
 * Initialize must run before DoCoinsAnimation, because it sets oldCoins.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameCongratulationPanel : MonoBehaviour
{
    const float ANIMATION_TIME = 1f;
    /// <summary>
    /// Upper limit in seconds for all coin effects together; GetNEffects enlarges the chunk until
    /// the effects fit.
    /// </summary>
    const float COINS_MAX_ANIM_DURATION = 3.0f;
    const int DEFAULT_CURRENCY_VALUE = 10;

    [Header ("Coins")]
    public CoinsLabel goCoinsLabel;
    public GameObject goCoinsIcon;
    public UICoins goUICoins;

    [Header ("Stars")]
    public UIStars goUIStars;
    public GameObject starToMove;

    [Header ("Effects")]
    public GameObject starParticleEffect;

    [Header ("Main rewards")]
    public GameObject starRewardPivot;
    public GameObject keyRewardPivot;

    int oldCoins;

    UIAnimations animations;

    public void Initialize(int totalLevelCompletedCoins, System.Action _OnDone)
    {
        gameObject.SetActive (true);
        var savegame = ToscanaBlackboard.Instance.savegame;
        goCoinsLabel.SetCoins(totalLevelCompletedCoins);
        // Saved coins already include the reward: with 120 saved and 30 earned, the counter starts
        // at 90, floored at zero.
        oldCoins = savegame.coins - totalLevelCompletedCoins < 0 ? 0 : savegame.coins - totalLevelCompletedCoins;
        goUICoins.SetCoins(oldCoins);

        // One below the saved count, so that the star animation can bring the counter back up to
        // the saved value.
        var oldStars = savegame.starsCount - 1 < 0 ? 0 : savegame.starsCount - 1;
        goUIStars.animationDuration = ANIMATION_TIME;
        goUIStars.SetStars (oldStars);

        animations = GetComponent<UIAnimations>();
        animations.PlayShowAnimation (() =>
            {
                _OnDone.SafeInvoke();
            });

        starRewardPivot.SetActive (false);
        keyRewardPivot.SetActive (false);
    }

    public void DoMainRewardAnimation()
    {
        Savegame.GameContext context = ToscanaBlackboard.Instance.savegame.CurrentGameContext;

        if(context == Savegame.GameContext.Game)
        {
            SoundManager.Instance.PlaySound(SoundEvents.WIN_STAR_UP);
            goUIStars.StarsAnimation (starToMove.transform.parent, goUIStars.icon.transform, () =>
                {
                    starParticleEffect.InstantiateOnParent(goUIStars.icon.transform);
                    goUIStars.UpdateStarsWithSaveGame();
                });

            starToMove.SetActive (false);
        }
        else
        {
            keyRewardPivot.GetComponent<Animator>().SetTrigger ("exit");
        }
    }

    public void ActivateMainRewardGameObject()
    {
        Savegame.GameContext context = ToscanaBlackboard.Instance.savegame.CurrentGameContext;

        GameObject rewardObj = starRewardPivot;

        // Only EndLevelContent shows the key; every other context shows the star.
        if (context == Savegame.GameContext.EndLevelContent)
        {
            rewardObj = keyRewardPivot;
        }
        rewardObj.SetActive (true);
    }

    public void DoCoinsAnimation (int totalLevelCompletedCoins, System.Action _OnDone)
    {
        StartCoroutine(CoinsAnim (totalLevelCompletedCoins, () => 
            {
                _OnDone.SafeInvoke();
            }));
    }

    public void DoExtraAnimations ()
    {
        animations.PlayAnimation("ExtraAnim");
    }

    public void LaunchWellDoneSoundEvent ()
    {
        SoundManager.Instance.PlaySound (SoundEvents.WIN_WELL_DONE);
    }

    public void LaunchConfettiSoundEvent ()
    {
        SoundManager.Instance.PlaySound (SoundEvents.WIN_CONFETTI);
    }

    public void LaunchShowStarSoundEvent ()
    {
        SoundManager.Instance.PlaySound (SoundEvents.WIN_STAR);
    }

    /// <summary>
    /// Divides the coins by the chunk size, rounding up; while that many effects run longer than
    /// COINS_MAX_ANIM_DURATION, the chunk grows by 5 and the count is redone. With
    /// animationDuration 0.5, 100 coins give 10 effects at chunk 10 (5 s), 7 at chunk 15 (3.5 s)
    /// and 5 at chunk 20 (2.5 s). The enlarged chunk reaches the caller through ref, and zero coins
    /// give zero effects.
    /// </summary>
    int GetNEffects(int totalLevelCompletedCoins, ref int currency)
    {
        int nEffects = totalLevelCompletedCoins / currency + (totalLevelCompletedCoins % currency > 0 ? 1 : 0);

        float totalTimeAnim = goUICoins.animationDuration * nEffects;
        if (totalTimeAnim > COINS_MAX_ANIM_DURATION)
        {
            currency += 5;
            nEffects = GetNEffects(totalLevelCompletedCoins, ref currency);
        }
        return nEffects;
    }

    IEnumerator CoinsAnim(int totalLevelCompletedCoins, System.Action _OnDone)
    {
        int auxTotal = totalLevelCompletedCoins;
        int currency = DEFAULT_CURRENCY_VALUE;

        int nEffects = GetNEffects(totalLevelCompletedCoins, ref currency);
        int animCount = 0;

        for (int i = 0; i < nEffects; i++)
        {
            // The label drops one chunk per effect and is clamped at zero: 45 coins with chunk 10
            // show 35, 25, 15, 5, 0.
            auxTotal = auxTotal >= currency ? auxTotal - currency : 0;
            if (auxTotal == 0) {
                goCoinsLabel.transform.parent.DOScale (Vector3.zero, .5f);
            }

            goCoinsLabel.SetCoins (auxTotal);
            goUICoins.CoinsAnimation(goCoinsIcon.transform, null, () => 
                {
                    SoundManager.Instance.PlaySound (SoundEvents.WIN_COIN_UP);
                    animCount++;
                    // Each arriving effect adds one full chunk, capped at the reward, so the
                    // counter ends at oldCoins plus the reward.
                    int newCoins = currency * animCount;

                    if (newCoins > totalLevelCompletedCoins)
                    {
                        newCoins = totalLevelCompletedCoins;
                    }

                    goUICoins.SetCoins(newCoins + oldCoins);
                });
            yield return new WaitForSeconds(0.15f);
        }

        // The effects land after the spawning loop ends, so the coroutine waits for every callback
        // before finishing.
        while ((nEffects != animCount))
        {
            yield return null;
        }

        yield return new WaitForSeconds (1.5f);

        _OnDone.SafeInvoke ();
    }
}
