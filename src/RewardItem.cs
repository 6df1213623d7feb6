using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward in a rewards list: its name and its amount.
/// </summary>
public class RewardItem : MonoBehaviour
{
    public Text nameLabel;
    public Text amountLabel;

    /// <summary>The name is the text keyed "REWARD_&lt;NAME&gt;", e.g. REWARD_COINS.</summary>
    public void SetRewardInfo(Reward _reward)
    {
        nameLabel.text = LocalizationManager.Instance.GetText("REWARD_" + _reward.name.ToString().ToUpperInvariant());
        amountLabel.text = "x" + _reward.amount;
    }
}
