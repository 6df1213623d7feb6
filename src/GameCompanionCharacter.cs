/*
 * On wake, shows the character sprite on days 1 to 3, using the excuse expression for the lose
 * screen and the default expression otherwise. On other days the sprite set in the scene stays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameCompanionCharacter : MonoBehaviour {
	public enum Context {
		ObjectiveScreen,
		LoseScreen
	}
	public Image characterSprite;

	public Context context;

	private void Awake()
	{
		// Maps each save-game day to the action that sets the sprite.
		Dictionary<int, System.Action> charactersToShow = new Dictionary<int, System.Action>();
		charactersToShow[1] = ShowGiuseppe;
		charactersToShow[2] = ShowGiuseppe;
		charactersToShow[3] = ShowGiuseppe;

		int dayIndex = ToscanaBlackboard.Instance.savegame.CurrentDay;
		if(charactersToShow.ContainsKey(dayIndex))
		{
			charactersToShow[dayIndex]();
		}
	}

	private void ShowGiuseppe()
	{
		string path = "CharacterExpressions/Giuseppe/default";
		if(context == Context.LoseScreen)
		{
			path = "CharacterExpressions/Giuseppe/excuse";
		}
		characterSprite.sprite = Resources.Load<Sprite>(path);
	}
}
