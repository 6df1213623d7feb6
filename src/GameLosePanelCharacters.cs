/*
 * On day 1, swaps the character image to the excuse expression loaded from Resources.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameLosePanelCharacters : MonoBehaviour {

	public Image character;
	private void Awake()
	{
		if(ToscanaBlackboard.Instance.savegame.CurrentDay == 1)
		{
			character.sprite = Resources.Load<Sprite>("CharacterExpressions/Giuseppe/excuse");
		}
	}
}
