/*
 * Swaps a scene-specific cheat option set into the SRDebug options panel whenever a scene loads,
 * and keeps the shared SROptions lives and coins values in step with the game. Awake runs Init
 * only in debug builds. Init subscribes to sceneLoaded and also handles the scene that is already
 * active. Each frame, Update ticks the current container and then copies lives and coins into
 * SROptions.Current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DG.Tweening;
using Pelmelio.Core;
using Pelmelio.Core.Utils;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using Pelmelio.Core.TimerEffect;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheatsSystem : MonoBehaviour
{
	private AbstractCheatsContainer currentContiner;

	private AbstractCheatsContainer CurrentContainer
	{
		get { return currentContiner; }
		set
		{
			// Unregisters the old container before registering the new one, so this component
			// keeps at most one container in the panel; assigning null just removes the old one.
			if (currentContiner != value)
			{
				if (currentContiner != null)
				{
					SRDebug.Instance.RemoveOptionContainer(currentContiner);
				}
				
				currentContiner = value;

				if (currentContiner != null)
				{
					SRDebug.Instance.AddOptionContainer(currentContiner);
				}
			}
		}
	}

	void Awake()
	{
		// Outside debug builds only this component is removed, so no scene hook or per-frame sync
		// runs; OnDestroy still runs, and its unsubscribe does no harm.
		if (Debug.isDebugBuild)
			Init();
		else
			Destroy(this);
	}

	void Update()
	{
		if (CurrentContainer != null)
		{
			CurrentContainer.Update();
		}

		// These setters write the value back into LivesSystem and the savegame and raise
		// PropertyChanged, so the panel refreshes every frame even when nothing changed.
		SROptions.Current.Lives = LivesSystem.Instance.Lives;
		SROptions.Current.Coins = ToscanaBlackboard.Instance.savegame.coins;
	}

	public void Init()
	{
		SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
		// sceneLoaded does not fire for the scene that is already open, so the handler is called
		// by hand with the active scene.
		SceneManagerOnSceneLoaded(SceneManager.GetActiveScene(),LoadSceneMode.Single);
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneManagerOnSceneLoaded;
	}

	private void SceneManagerOnSceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		CurrentContainer = ContainerForScene(arg0.name);
	}

	private AbstractCheatsContainer ContainerForScene(string sceneName)
	{
		AbstractCheatsContainer container = null;

		// Home and Map must match exactly, while any name starting with Game matches, e.g.
		// GameLevel. Any other scene yields null and clears the panel entry. A fresh instance is
		// built on each call, so reloading the same scene still replaces the container.
		if (sceneName == "Home")
		{
			container = new HomeCheatsContainer();
		}
		else if (sceneName.StartsWith("Game"))
		{
			// GameScene
			container = new GameCheatsContainer();
		}
		else if (sceneName == "Map")
		{
			container = new MapCheatsContainer();
		}

		return container;
	}
}

public class GameCheatsContainer : AbstractCheatsContainer
{
	private bool isBoardStable;

	[Category("Match-3")]
	public bool IsBoardStable
	{
		get { return isBoardStable; }
		private set
		{
			isBoardStable = value;
			OnPropertyChanged("IsBoardStable");
		}
	}

	[Category("Match-3")]
	public void WinLevel()
	{
		Singleton<Match3BoardGameLogic>.Instance.TryWinGame();
	}

	[Category("Match-3")]
	public void LoseLevel()
	{ 
       Singleton<Match3BoardGameLogic>.Instance.TryLoseGame();
	}

	[Category("Match-3")]
	public void Reshuffle()
	{
		// Forces a reshuffle through the board shuffle controller; the empty callback discards the
		// result and the shuffled pieces.
		Singleton<ControllerManager>.Instance.GetController<BoardShuffleController>().
			ForceReshuffle(delegate(bool result, List<ShuffleInfo> pieces)
			{
			});
	}

	public override void Update()
	{
		// IsInstanceValid is checked first, so Instance is read only when a checker is reported
		// present. The setter raises PropertyChanged every frame, changed or not.
		IsBoardStable = StabilityChecker.IsInstanceValid && StabilityChecker.Instance.IsStable();
	}
}

public class HomeCheatsContainer : AbstractCheatsContainer
{
	[Category("Home cheats")]
	public string Language
	{
		get
		{
			return LocalizationManager.Instance.GetLanguageLoaded();
		}
		set
		{
			// Ignores the language already loaded and any text that is not an exact,
			// case-sensitive SystemLanguage name, e.g. French loads while french does nothing.
			if (value != Language && Enum.IsDefined(typeof(SystemLanguage), value) )
			{
				var lang = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), value);
				LocalizationManager.Instance.LoadLanguage(lang, false);
			}
		}
	}

	public override void Update()
	{
		
	}
}

public class MapCheatsContainer : AbstractCheatsContainer
{
	private const float UPDATE_NODES_SECONDS = 1.0f;
	private string currentNode;
	/// <summary>
	/// Starting at float.MaxValue makes the first Update refresh at once instead of waiting a
	/// second.
	/// </summary>
	private float lastNodeUpdate = float.MaxValue;

	[Category("Home cheats")]
	public string CurrentNode
	{
		get { return currentNode; }
		private set
		{
			currentNode = value;
			OnPropertyChanged("CurrentNode");
		}
	}

	public override void Update()
	{
		// Refreshes once per UPDATE_NODES_SECONDS of accumulated frame time; the counter is reset
		// before this frame's delta is added.
		if (lastNodeUpdate >= UPDATE_NODES_SECONDS)
		{
			lastNodeUpdate = 0;
			CurrentNode = GetCurrentNodes();
		}

		lastNodeUpdate += Time.deltaTime;
	}

	private string GetCurrentNodes()
	{
		string res = string.Empty;
		if (SceneSingleton<MapFSM>.Instance != null)
		{
			var player = SceneSingleton<MapFSM>.Instance.daySequencePlayer;
			List<SequenceBaseNode> openNodes = player.openNodes;

			var list = new List<string>(openNodes.Count);
			foreach (SequenceBaseNode node in openNodes)
			{
				// Each open node is reported by its position in the current graph's node list,
				// e.g. open nodes at positions 2 and 5 give "2, 5". A node not in that list shows
				// as -1, and with no MapFSM the result stays empty.
				var index = player.CurrentGraph.nodes.IndexOf(node);
				list.Add(index.ToString());
			}

			res = string.Join(", ", list.ToArray());
		}
		return res;
	}
}
