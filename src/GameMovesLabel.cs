/*
 * Shows the moves left on the current match-3 lose condition and plays the label's add-moves
 * animation. AddMoves builds one DOTween sequence: it turns the child particle object on when it
 * starts, pulses the label once per extra move, and at the end invokes the callback and turns the
 * particles off after a delay.
 */
using UnityEngine;
using DG.Tweening;
using Pelmelio.Core.Utils;
using UnityEngine.UI;

public class GameMovesLabel : MonoBehaviour
{
    GameObject addMovesParticles;

    Text myText = null;

    [Header("AddMoves Animation Parameters")]
    public float addMovesInitialDelay = 0.3f;
    public float addMovesScaleUpTime = 0.1f;
    public float addMovesScaleDownTime = 0.06f;
    public float addMovesScaleFactor = 0.08f;
    public float addMovesLastMoveDelay = 0.2f;
    public float addMovesDisableParticlesDelay = 0.3f;

    void Awake()
    {
        myText = GetComponent<Text>();
        // Searches inactive children as well, so the particle object can start disabled; a
        // ParticleSystem child is required.
        addMovesParticles = GetComponentInChildren<ParticleSystem>(true).gameObject;
    }

    void Update()
    {
        Pelmelio.Core.Match3BoardGameLogic logic = Pelmelio.Core.Utils.Singleton<Pelmelio.Core.Match3BoardGameLogic>.Instance;
        if (logic != null && logic.CurrentLoseCondition != null)
        {
            // Polled every frame. Nothing changes while the board logic singleton is missing, or
            // between two boards of a level, when no board is current.
            myText.text = logic.CurrentLoseCondition.GetLoseCondLeft().ToString();
        }
    }

    public void AddMoves(int _extraMoves, System.Action _onDone = null)
    {
        Sequence animSequence = DOTween.Sequence();
        // The whole sequence, including the particles, starts only after addMovesInitialDelay.
        animSequence.SetDelay(addMovesInitialDelay);

        animSequence.OnStart(() => 
        {
            addMovesParticles.gameObject.SetActive(true);
        });

        animSequence.onComplete = () => 
        {
            _onDone.SafeInvoke();
            this.DoAfterSeconds(addMovesDisableParticlesDelay, () => 
            { 
                addMovesParticles.gameObject.SetActive(false);
            });
        };

        int remainingMoves = Singleton<Pelmelio.Core.Match3BoardGameLogic>.Instance.CurrentLoseCondition.GetLoseCondLeft();

        Transform trans = myText.transform;

        for (int i = 0; i < _extraMoves; i++)
        {
            float scaleUpTime = addMovesScaleUpTime;
            float scaleDownTime = addMovesScaleDownTime;
            // Each pulse peaks above the last one: with factor 0.08, the peaks are 1.08, 1.16 and
            // 1.24, each scaling back to 1.
            float remainingFactor = 1.0f + ((i + 1) * addMovesScaleFactor);

            Tween scaleUp = trans.DOScale(remainingFactor, scaleUpTime).SetEase(Ease.InOutCirc).OnStart(() => 
            {
                remainingMoves++;

            });

            // Only the final pulse waits addMovesLastMoveDelay before it starts.
            if (i == _extraMoves - 1)
            {
                scaleUp.SetDelay(addMovesLastMoveDelay);
            }

            animSequence.Append(scaleUp);

            Tween scaleDown = trans.DOScale(1.0f, scaleDownTime).SetEase(Ease.InOutCirc);
            animSequence.Append(scaleDown);
        }

    }
}
