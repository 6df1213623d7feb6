/*
 * Map popup describing one booster. Show stores the booster number and the close callback before
 * handing the popup to the manager. Start then uses that number to fill in the title, description,
 * unlock level and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterPopup : Popup
{
	public Sprite[] boostersIcons;

	public Image icon;
	
	public Text title;

	public Text description;

	public Text unlocksAt;

	public System.Action onClose;
	
	public int boosterType;

	void Start()
	{	
		var titleText = string.Format("Booster {0}", boosterType);
		var descriptionText = string.Format("Booster {0} description text here...", boosterType);	
		var unlockLevels = "Unlocks on level <LEVEL>";
		// The tweak key is built from the booster number, for example Booster2UnlockLevel, and the
		// level falls back to 999 when the key is absent.
		int unlockLevel = TweaksSystem.Instance.TryGetIntValue(string.Format("Booster{0}UnlockLevel", boosterType), 999);

		title.text = titleText.ToUpper();
		description.text = descriptionText;
		unlocksAt.text = unlockLevels.Replace("<LEVEL>", unlockLevel.ToString());
		// Booster numbers start at 1, so booster 1 uses boostersIcons[0] and the number must lie
		// between 1 and the array length.
		icon.sprite = boostersIcons[boosterType-1];
	}

	public override void OnPopupPanelButtonClick(string _buttonTag)
	{
		if (_buttonTag == "close")
		{
			PopupManager.Instance.Done(this, () =>
			{
				onClose.SafeInvoke();
            });
		}
	}

	public static void Show(int boosterType, System.Action _onClose = null)
	{
		var popup = PopupManager.CreatePopupFromName("Map/BoosterPopup").GetComponent<BoosterPopup>();
		popup.onClose = _onClose;
		popup.boosterType = boosterType;
		PopupManager.Instance.Show(popup, false);
	}
}
