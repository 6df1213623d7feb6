/*
 * Shows an integer coin count in the attached Text, which starts at "0" on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Text))]
public class CoinsLabel : MonoBehaviour
{
    protected Text tLabel;

    void Awake()
    {
        tLabel = GetComponent<Text> ();
        tLabel.text = "0";
    }

    public void SetCoins(int coins)
    {
        tLabel.text = string.Format ("{0}", coins);
    }
}
