using System;
using System.Collections.Generic;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Pelmelio.Core.Data.Condition
{
	/// <summary>
	/// A board's goal. While enabled and not paused it hears every finished tile destroy, tile
	/// hit and tile detach; a subclass counts what it needs and calls CheckWin, which tells the
	/// listeners (and a combined goal) and raises OnWinChecked once the goal is met. A goal that
	/// is part of a combined goal leaves the win to the combined one.
	/// </summary>
	public abstract class AbstractWinCondition : MonoBehaviour
	{
		public static event Action<AbstractWinCondition> OnConditionUpdated;
		public event Action OnWinChecked;

		public bool isCompleted;
		public bool isCombined;
		public bool isOptional;

		[SerializeField] private WinConditionSet winConditionsSet;
		private bool paused;

		public WinConditionSet WinConditionsSet { get => winConditionsSet; set => winConditionsSet = value; }
		public bool IsPaused => paused;

		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
			Match3BoardElement.OnEndElementDestroy += OnElementDestroyed;
			Match3BoardPiece.OnTileDetached += OnTileDetached;
			Match3BoardPiece.OnTileHitted += OnTileHitted;
		}

		protected virtual void OnDisable()
		{
			Match3BoardElement.OnEndElementDestroy -= OnElementDestroyed;
			Match3BoardPiece.OnTileDetached -= OnTileDetached;
			Match3BoardPiece.OnTileHitted -= OnTileHitted;
		}

		private void OnElementDestroyed(Match3BoardElement element)
		{
			if (!paused)
				HandleOnTileDestroyed(element);
		}

		private void OnTileDetached(Match3BoardPiece piece, DefaultTile tile)
		{
			if (!paused)
				HandleOnTileDetached(piece, tile);
		}

		private void OnTileHitted(Match3BoardPiece piece, DefaultTile tile)
		{
			if (!paused)
				HandleOnTileHitted(piece, tile);
		}

		protected virtual void HandleOnTileDestroyed(Match3BoardElement tile)
		{
		}

		protected virtual void HandleOnTileDetached(Match3BoardPiece piece, DefaultTile tile)
		{
		}

		protected virtual void HandleOnTileHitted(Match3BoardPiece piece, DefaultTile tile)
		{
		}

		public virtual void InitComponent()
		{
		}

		public abstract bool Check();

		public virtual float CalculateObjectiveProgress()
		{
			return Check() ? 1f : 0f;
		}

		protected virtual void UpdateMinimumWinRequirement()
		{
		}

		public virtual void Pause(bool pause)
		{
			paused = pause;
		}

		public void CheckWin()
		{
			OnConditionUpdated?.Invoke(this);
			if (!isCombined && !paused && Check())
				OnWinChecked?.Invoke();
		}

		/// <summary>A counted tile changed the goal: the listeners (objective display, a combined goal) hear it.</summary>
		public void RaiseOnConditionUpdatedForTile(DefaultTile tile)
		{
			OnConditionUpdated?.Invoke(this);
		}

		public virtual string GetLevelType(AbstractLoseCondition loseCondition)
		{
			return GetWinCondTypeDescription();
		}

		public virtual string GetWinCondTypeDescription()
		{
			return GetType().Name;
		}

		public virtual string GetCurrentStatusString()
		{
			return string.Format("{0}: {1} left", GetWinCondTypeDescription(), GetObjectivesLeft());
		}

		public virtual int GetObjectivesLeft()
		{
			return Check() ? 0 : 1;
		}

		public virtual int GetTileColorGroup()
		{
			return -1;
		}

		public virtual void SetObjective(int objective)
		{
			isCompleted = false;
		}

		/// <summary>The objective a level's tweaks set for this goal (keyed by the goal's name), else defaultValue.</summary>
		public int GetTweaksDestroyNumber(int defaultValue)
		{
			return TweaksSystem.Instance.GetLoadedLevelIntValue(gameObject.name, defaultValue);
		}

		public virtual void ConfigureDestroyNumber()
		{
		}

		public virtual bool IsCandidateToSpawnObjectiveDestroyerEffect(DefaultTile tile)
		{
			return false;
		}

		public virtual void InitWith(AbstractWinCondition other)
		{
			if (other != null)
			{
				isCombined = other.isCombined;
				isOptional = other.isOptional;
				WinConditionsSet = other.WinConditionsSet;
			}
		}

		public virtual Match3BoardElement GetRandomElementTarget()
		{
			return null;
		}

		/// <summary>A hidden sample of what the goal asks for (shown by the objective display).</summary>
		public virtual Match3BoardElement GetConditionTile()
		{
			return null;
		}

		public virtual List<Match3BoardElement> GetConditionTiles()
		{
			return new List<Match3BoardElement> { GetConditionTile() };
		}

		public virtual bool ContainsTileOf(TileType tileType, TileColorType tileColor, out AbstractWinCondition winCondition)
		{
			winCondition = null;
			return false;
		}

		public virtual List<TileColorType> GetWinConditionColors()
		{
			List<TileColorType> colors = new List<TileColorType>();
			foreach (Match3BoardElement element in GetConditionTiles())
			{
				DefaultTile tile = element as DefaultTile;
				if (tile != null && tile.TileColor != TileColorType.None && !colors.Contains(tile.TileColor))
					colors.Add(tile.TileColor);
			}
			return colors;
		}
	}
}
