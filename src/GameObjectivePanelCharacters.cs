/*
 * On day 1, sets the right-hand character image to the default expression loaded from Resources;
 * on other days it stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameObjectivePanelCharacters : MonoBehaviour {
	public Image leftCharacter;
	public Image rightCharacter;

	private void Awake()
	{
		if(ToscanaBlackboard.Instance.savegame.CurrentDay == 1)
		{
			rightCharacter.sprite = Resources.Load<Sprite>("CharacterExpressions/Giuseppe/default");
		}
	}
}
