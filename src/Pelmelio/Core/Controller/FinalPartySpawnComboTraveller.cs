/*
 * Sends a sprite along a tweened path from fromPosition to toPosition over timeTravel seconds,
 * then removes it. Callers assign the positions and the target board piece before Init. On
 * arrival, OnBoardpieceReached receives that piece and this traveller, then the optional onFinish
 * runs. The object is destroyed 0.6 seconds later, and that destruction raises OnPrefabDestroyed.
 */
using System;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class FinalPartySpawnComboTraveller : MonoBehaviour
    {
        public Action OnPrefabDestroyed;

        public Action<Match3BoardPiece, FinalPartySpawnComboTraveller> OnBoardpieceReached;

        public string[] triggersArray;

        [HideInInspector] public Vector3 fromPosition, toPosition;

        [HideInInspector] public Match3BoardPiece boardPieceToPosition;

        public float timeTravel = 1f;
        public DG.Tweening.Ease easeType = DG.Tweening.Ease.Linear;

        private Animator animator;
        private SpriteRenderer spriteRenderer;

        public void Init(Action onFinish = null)
        {
            transform.position = fromPosition;
            Travel(toPosition, onFinish);
        }

        void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Any child trail renderer is removed on wake, so the traveller moves without a trail.
            Destroy(GetComponentInChildren<TrailRenderer>());
        }

        private void Travel(Vector3 to, Action onFinish)
        {
            var pathTween = PelmelioTools.MoveTweenActionWithPath(transform, toPosition, timeTravel, 0.5f, 0.5f, () =>
            {
                if (OnBoardpieceReached != null)
                    OnBoardpieceReached(boardPieceToPosition, this);

                if (onFinish != null)
                    onFinish();

                Destroy(gameObject, 0.6f);
            });
            // The path tween always uses InOutQuad easing.
            pathTween.SetEase(DG.Tweening.Ease.InOutQuad);
        }

        void OnDestroy()
        {
            if (OnPrefabDestroyed != null)
                OnPrefabDestroyed();
        }
    }
}
