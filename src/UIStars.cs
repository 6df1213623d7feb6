using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stars counter; a star can fly to it.
/// </summary>
public class UIStars : MonoBehaviour
{
    public Text text;
    public GameObject icon;
    public float animationDuration = 0.6f;

    public void SetStars(int _stars)
    {
        text.text = _stars.ToString();
    }

    public void UpdateStarsWithSaveGame()
    {
        SetStars(ToscanaBlackboard.Instance.savegame.starsCount);
    }

    /// <summary>A copy of the star icon flies from one place to the other in animationDuration.</summary>
    public void StarsAnimation(Transform _from, Transform _to, Action _onDone)
    {
        var star = Instantiate(icon, transform);
        star.transform.position = _from.position;
        star.transform.DOMove(_to.position, animationDuration).OnComplete(() =>
        {
            Destroy(star);
            _onDone.SafeInvoke();
        });
    }
}
