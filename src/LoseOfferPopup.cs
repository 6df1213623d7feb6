/*
 * Offers extra moves for coins after the player runs out of moves. Start reads the price from
 * TweaksSystem and shows the current objectives. "accept" takes the coins and adds moves when the
 * player can pay, and otherwise opens the store and leaves this popup open. "btnClose" declines.
 */
using UnityEngine;
using Pelmelio.Core;
using Pelmelio.Core.Utils;
using UnityEngine.UI;
using Pelmelio.Core.Data.Condition;

public class LoseOfferPopup : Popup
{
    public System.Action onAccept;
    public System.Action onDecline;

    public Text continueCostLabel;

    private int continueCost;

    public void Start()
    {
        // 900 is the fallback value passed to TryGetIntValue; the price is kept in a field so that
        // "accept" charges the same amount the label shows.
        continueCost = TweaksSystem.Instance.TryGetIntValue("MoreMovesCost", 900);
        continueCostLabel.text = continueCost.ToString();

        ObjectiveDisplayer objectiveDisplayer = GetComponentInChildren<ObjectiveDisplayer>();
        // This reads the win condition from CurrentBoardData, not from CurrentWinCondition as the
        // exit popup does.
        objectiveDisplayer.winCondition = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.WinCondition;
    }

    public override void OnPopupPanelButtonClick(string _buttonTag)
    {
        if (_buttonTag == "btnClose")
        {
            PopupManager.Instance.Done(this, () => onDecline.SafeInvoke());
        }
        else if (_buttonTag == "accept")
        {
            // For example, 1000 coins against a cost of 900 passes the check, leaves 100 coins and
            // adds MoreMovesAmount (fallback 5) to MovesLeft.
            bool couldAfford = ToscanaBlackboard.Instance.savegame.coins >= continueCost; ;
            if (couldAfford)
            {
                // The current lose condition must be a MoveLoseCondition for the moves to be
                // added.
                ToscanaBlackboard.Instance.savegame.coins -= continueCost;
                (Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition as MoveLoseCondition).MovesLeft += TweaksSystem.Instance.TryGetIntValue("MoreMovesAmount", 5);
                PopupManager.Instance.Done(this, () => onAccept.SafeInvoke());
            }
            else
            {
                // The popup stays open, so the player can press accept again after buying coins.
                StorePopup.Show();
            }
        }
    }

    public static void Show(System.Action _onAccept = null, System.Action _onDecline = null)
    {
        LoseOfferPopup popup = PopupManager.CreatePopupFromName("Game/LoseOfferPopup").GetComponent<LoseOfferPopup>();
        popup.onAccept = _onAccept;
        popup.onDecline = _onDecline;
        PopupManager.Instance.Show(popup);
    }
}
