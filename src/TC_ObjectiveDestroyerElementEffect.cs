/*
 * An area effect that, after executeDelay, plays its child particles and a sound, then sends a
 * flying object from its own piece to one or more chosen target tiles while it shocks and destroys
 * neighbouring pieces in timed steps. GetAffectedElements retains and locks the four orthogonal
 * neighbours, plus the diagonals when affectedRatio is above 1. DestroyAffectedElements shocks,
 * destroys and unlocks those neighbours, and shocks the rings from TC_Utils when expansiveRatio is
 * positive. FindObjectiveTiles fills objectiveTiles with affectedRatio targets, which
 * FlyToObjective destroys on arrival, and the effect end is raised when the destroy sequence
 * finishes, without waiting for the flights.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine.UI;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using DG.Tweening;

public class TC_ObjectiveDestroyerElementEffect : AbstractDestroyElementEffect
{
	[Header("- TC_ObjectiveDestroyerElementEffect -")]
	public float executeDelay = 0.0f;

	[Header("Effects")]
	public GameObject hitEffect;
	public GameObject flyingEffect;
	protected Vector3 SPAWNER_OFFSET = Vector3.forward * -3;
	public float flyDuration = 0.8f;
	public bool wcObjective = true;

	/// <summary>
	/// DestroyAffectedElements uses these four, in order, as the waits before destroying the
	/// neighbours, before ring 1, before ring 2, and before unlocking.
	/// </summary>
	public float delayBetweenShockwaveAndDestroy = 0.1f;
	public float delayBetweenShockwaveLevel1CrossAndCorners = 0.1f;
	public float delayBetweenShockwaveLevel2AndShockwaveLevel1 = 0.6f;
	public float delayBetweenUnlockAndShockwaveLevel2 = 0.3f;

	public float delayToFly = 0.2f;

	protected HashSet<DefaultTile> objectiveTiles = new HashSet<DefaultTile>();

	/// <summary>
	/// (-1, -1) means no custom target; FindObjectiveTiles tries this coordinate first only when
	/// both parts are non-negative.
	/// </summary>
	private BoardCoord customObjectiveToGo = new BoardCoord(-1, -1);
	/// <summary>
	/// Keyed by ring level; only levels 1 and 2 are read, and it stays empty unless expansiveRatio
	/// is positive.
	/// </summary>
	private Dictionary<int, List<Match3BoardPiece>> neigboursByLevel = new Dictionary<int, List<Match3BoardPiece>>();

	public BoardCoord CustomObjectiveToGo
	{
		set => customObjectiveToGo = value;
	}

	protected virtual void Start()
	{
		// Needs at least one child; the first child starts at zero scale.
		GameObject bomb = this.transform.GetChild(0).gameObject;
		bomb.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Each neighbour is retained by this effect, which pairs with the owner check and Release in
	/// DestroyAffectedElement.
	/// </summary>
	public override void GetAffectedElements()
	{
		Match3BoardPiece boardPiece = BoardElement as Match3BoardPiece;
		if (boardPiece != null)
		{
			// Hard
			if (boardPiece.Top != null)
			{
				boardPiece.Top?.Retain(this);
				AffectedElements.Add(boardPiece.Top);
			}
			if (boardPiece.Left != null)
			{
				boardPiece.Left?.Retain(this);
				AffectedElements.Add(boardPiece.Left);
			}

			if (boardPiece.Right != null)
			{
				boardPiece.Right?.Retain(this);
				AffectedElements.Add(boardPiece.Right);
			}

			if (boardPiece.Bottom != null)
			{
				boardPiece.Bottom?.Retain(this);
				AffectedElements.Add(boardPiece.Bottom);
			}

			// Extended
			if (affectedRatio > 1)
			{
				// Example: affectedRatio 2 takes all eight surrounding pieces, while 1 takes only
				// the orthogonal four; pieces at board edges have fewer neighbours.
				if (boardPiece.TopLeft != null)
				{
					boardPiece.TopLeft?.Retain(this);
					AffectedElements.Add(boardPiece.TopLeft);
				}
				if (boardPiece.TopRight != null)
				{
					boardPiece.TopRight?.Retain(this);
					AffectedElements.Add(boardPiece.TopRight);
				}
				if (boardPiece.BottomLeft != null)
				{
					boardPiece.BottomLeft?.Retain(this);
					AffectedElements.Add(boardPiece.BottomLeft);
				}
				if (boardPiece.BottomRight != null)
				{
					boardPiece.BottomRight?.Retain(this);
					AffectedElements.Add(boardPiece.BottomRight);
				}
			}
		}

		if (AffectedElements.Count > 0)
        {
			foreach (Match3BoardElement elementAffectted in AffectedElements)
			{
				elementAffectted.Lock();
			}
        }
	}

	public override void Execute(Match3BoardElement elementPosition, System.Action<AbstractDestroyElementEffect> onFinish)
	{
		this.DoAfterSeconds(executeDelay, () => {

			ParticleSystem[] explosionParticles = this.transform.GetComponentsInChildren<ParticleSystem>();

			foreach (ParticleSystem particles in explosionParticles)
            {
				particles.Play();
			}
			// An affectedRatio above 1 selects the double-destroyer sound.
			SoundManager.Instance.PlaySound(affectedRatio > 1 ? SoundEvents.TILE_ACTIVATION_DOUBLE_OBJECTIVE_DESTROYER : SoundEvents.TILE_ACTIVATION_OBJECTIVE_DESTROYER_INIT);

			// onFinish goes to the base execute; this effect's own end is raised from the
			// DoEffectAction callback below.
			base.Execute(elementPosition, onFinish);

			// Rings are fetched after the base execute and before the sequence starts, so
			// DestroyAffectedElements sees them.
			if (expansiveRatio > 0) 
				GetNeighboursElements();

			StartCoroutine(DoEffectAction((AbstractDestroyElementEffect effect) =>
			{
				RaiseOnEffectEnd();
			}));
		});
	}

	/// <summary>
	/// With both rings and the default delays the sequence takes 0.1 + 0.1 + 0.6 + 0.3 = 1.1
	/// seconds; with no rings it takes 0.4.
	/// </summary>
	protected IEnumerator DestroyAffectedElements()
    {
        foreach (Match3BoardElement element in AffectedElements)
        {
            if (element != null)
            {
                ShockwaveAffectedElement(element);
            }
        }

		yield return new WaitForSeconds(delayBetweenShockwaveAndDestroy);

        foreach (Match3BoardElement element in AffectedElements)
        {
            if (element != null)
            {
                // Destroys with effects and without forcing; DestroyAffectedElement skips tiles
                // that are already destroying or are owned elsewhere.
                DestroyAffectedElement(element, false, true);
            }
        }

		if (neigboursByLevel.ContainsKey(1))
        {
			yield return new WaitForSeconds(delayBetweenShockwaveLevel1CrossAndCorners);
			foreach (Match3BoardElement element in neigboursByLevel[1])
			{
				// Level-1 pieces that are also direct neighbours were already shocked above, so
				// they are skipped here.
				if (element != null && !AffectedElements.Contains(element))
				{
					ShockwaveAffectedElement(element);
				}
			}
		}

		if (neigboursByLevel.ContainsKey(2))
		{
			yield return new WaitForSeconds(delayBetweenShockwaveLevel2AndShockwaveLevel1);

			foreach (Match3BoardElement c3bElement in neigboursByLevel[2])
			{
				if (c3bElement != null)
				{
					ShockwaveAffectedElement(c3bElement);
				}
			}
		}

		yield return new WaitForSeconds(delayBetweenUnlockAndShockwaveLevel2);

		// Unlock affected elements, otherwise they will be destroyed twinced and give bugs
		if (AffectedElements.Count > 0)
		{
			foreach (Match3BoardElement elementAffectted in AffectedElements)
			{
				elementAffectted.Unlock();
			}
		}
	}

    protected virtual void ShockwaveAffectedElement(Match3BoardElement element)
    {
		// Only pieces carrying a tile with a view react, and the shockwave origin given to the
		// view is this effect's piece's local position.
		DefaultTile defaultTile = (element as Match3BoardPiece)?.Tile;
		if (defaultTile != null && defaultTile.view != null)
		{
			defaultTile.view.AffectedByShockwave(this.BoardElement.transform.localPosition);
		}
	}

    protected virtual void GetNeighboursElements()
	{
		neigboursByLevel = TC_Utils.GetAffectedElementsInRatio(BoardElement, expansiveRatio);
	}

	protected virtual void DestroyAffectedElement(Match3BoardElement element, bool forceDestroy = false, bool useEffect = true)
	{
		// Only pieces owned by this effect are processed; Release and ElementAffectedBy run even
		// when the tile itself is skipped.
		if (element.owner as AbstractDestroyElementEffect == this)
		{
			DefaultTile defaultTile = (element as Match3BoardPiece).Tile;

			// The tile is skipped if it is already destroying, already has a destroy source, or is
			// owned by something else.
			if (defaultTile != null && !defaultTile.IsDestroying && defaultTile.sourceDestroy == null && defaultTile.owner == null)
			{
				defaultTile.Destroy(this, forceDestroy, useEffect);
			}

			element.Release();
			element.ElementAffectedBy(this);
		}
		
	}

	protected IEnumerator DoEffectAction(System.Action<AbstractDestroyElementEffect> _OnFinisAction = null)
    {	
		// nTiles is affectedRatio, so a double destroyer picks two targets.
		yield return FindObjectiveTiles(affectedRatio, wcObjective);
		// The flights run in a separate coroutine that is not awaited, so the callback below can
		// fire while they are still in the air.
		StartCoroutine(FlyToObjective());
		yield return DestroyAffectedElements();
		_OnFinisAction.SafeInvoke(this);
	}

	protected IEnumerator FlyToObjective(System.Action _OnFinisAction = null)
    {
		// Give the player time to see the effect before flying
		yield return new WaitForSeconds(delayToFly);

		// Wait if board is reshuffling
		var shuffleController = ControllerManager.Instance.GetController<BoardShuffleController>();
		// Polls once per frame until the board stops reshuffling.
		while (shuffleController.IsBoardReshuffling)
        {
			yield return null;
		}

		// Counts finished flights: a null target counts at once, each landing counts in its
		// completion handler, and the wait at the end compares the total with the target count.
		int actionsFinished = 0;

		List<DefaultTile> auxObjectiveList = new List<DefaultTile>(objectiveTiles);
		for (int i = 0; i < auxObjectiveList.Count; i++)
        {
			DefaultTile objective = auxObjectiveList[i];
			if (objective == null)
				actionsFinished++;
			if(objective != null)
            {
				GameObject objectToAnimate = Instantiate(flyingEffect);
				CombineWithTrigger(objectToAnimate);
				objectToAnimate.transform.position = BoardElement.transform.position + SPAWNER_OFFSET;
				objectToAnimate.transform.DOScale(1.0f, 0.3f);
				// With the default flyDuration of 0.8, the hit effect spawns at 0.5 s, before the
				// flight tween ends at 0.72 s; each hit object is removed after 3 s.
				this.DoAfterSeconds(flyDuration - 0.3f, () =>
				{
					if (hitEffect != null)
					{
						GameObject hit = Instantiate(hitEffect);
						hit.transform.position = objective.transform.position + SPAWNER_OFFSET;
						Destroy(hit, 3.0f);
					}
				});
				TweenParams tweenParams = new TweenParams()
					.SetEase(Ease.InOutQuad).OnComplete(delegate {
						SoundManager.Instance.PlaySound(SoundEvents.TILE_ACTIVATION_OBJECTIVE_DESTROYER_FINISH);
						if (objective != null)
                        {
							if (objective.IsLocked)
							{
								objective.Unlock();
							}
							objective.Release();
							(objective.view as TC_TileView).IlluminateBackground(false);
							objective.Destroy(this, true);
						}

						// The flying object then grows to double size and fades over 0.5 s before
						// it is destroyed.
						float objectDestroyDuration = 0.5f;
						objectToAnimate.transform.DOScale(2.0f, objectDestroyDuration).OnComplete(() => {
							Destroy(objectToAnimate);
						});
						SpriteRenderer[] objectsToFade = objectToAnimate.GetComponentsInChildren<SpriteRenderer>();
						foreach (SpriteRenderer spriteRenderer in objectsToFade)
						{
							spriteRenderer.DOFade(0.0f, objectDestroyDuration);
						}

						actionsFinished++;
					});

				float tweenVar = 0.0f;
				Vector3 fromPos = objectToAnimate.transform.position;
				Vector3 toPos = objective.transform.position + SPAWNER_OFFSET;
				DOTween.To(() => tweenVar, (float newVal) => {
					tweenVar = newVal;
					objectToAnimate.transform.position = Vector3.Lerp(fromPos, toPos, newVal);
					// Scale follows 1 + sin(pi t): it is 1 at launch, 2 at mid-flight (t = 0.5)
					// and back to 1 on arrival, while position moves linearly from the spawn point
					// to the target.
					objectToAnimate.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin(tweenVar * Mathf.PI);
				}, 1.0f, flyDuration * 0.9f).SetAs(tweenParams);
			}
		}
		while (actionsFinished != auxObjectiveList.Count)
			yield return null;

		_OnFinisAction.SafeInvoke();
	}

	/// <summary>
	/// Picks one target per frame until nTiles are held. A valid custom coordinate wins without the
	/// validity check; otherwise a win-condition tile is chosen, and then a fallback.
	/// </summary>
	protected IEnumerator FindObjectiveTiles(int nTiles = 1, bool wcObjective = true)
	{
		BoardData boardData = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData;
		int rows = boardData.NumRows;
		int cols = boardData.NumColumns;

		//Selecao de tile objectivo
		while (objectiveTiles.Count < nTiles)
		{
			// Objetivo de winCondition
			DefaultTile targetCandidate = null;

			// Tile objetivo sem relacção com wincondition
			DefaultTile noWinTileCandidate = null;

			if (customObjectiveToGo.row >= 0 && customObjectiveToGo.col >= 0)
			{
				if (customObjectiveToGo.row <= Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumRows && customObjectiveToGo.col <= Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumColumns)
				{
					Match3BoardPiece customBoardPieceToGo = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData[customObjectiveToGo];

					if (customBoardPieceToGo != null && !objectiveTiles.Contains(customBoardPieceToGo.Tile))
					{
						targetCandidate = customBoardPieceToGo.Tile;
					}
				}
			}

			// The scan starts at a random cell and wraps around: with 9 rows, r = 7 and ri = 3
			// visit row (7 + 3) % 9 = 1.
			int r = UnityEngine.Random.Range(0, rows);
			int c = UnityEngine.Random.Range(0, cols);

			// Busca tile no tabuleiro
			for (int ri = 0; ri < rows && targetCandidate == null; ri++)
			{
				for (int ci = 0; ci < cols && targetCandidate == null; ci++)
				{
					int row = (r + ri) % rows;
					int col = (c + ci) % cols;

					Match3BoardPiece boardPieceBuffer = boardData[row, col];
					DefaultTile currentTileElement = boardPieceBuffer.Tile;

					// Verifica se o tile está valido como objetivo
					if (IsValidTarget(currentTileElement))
					{
						//procurar wc
						if (wcObjective)
						{
							// Keeps the first valid tile as the fallback, and swaps it for a
							// movable one if the kept tile cannot move.
							if (noWinTileCandidate == null || (noWinTileCandidate.MoveEnabled == false && currentTileElement.MoveEnabled == true))
								noWinTileCandidate = currentTileElement;

							bool isWinIngredient = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.WinCondition.IsCandidateToSpawnObjectiveDestroyerEffect(currentTileElement);
							if (isWinIngredient)
							{
								targetCandidate = currentTileElement;
								// Leaves the column loop; the row loop then ends through its
								// targetCandidate check.
								break;
							}
							else if (targetCandidate != null) // Se winconditio tiver falso e target candidate estiver setado, respeitando a ordem, blz, podemos quebrar
								break;
						}
						else if (currentTileElement.GetType() == typeof(DefaultTile))
						{
							// Without the win-condition search, only tiles whose exact type is
							// DefaultTile qualify, not subclasses.
							targetCandidate = currentTileElement;
							break;
						}
						
					}
				}
			}

			// Caso o jogo atualmente não tenha nenhum tile wincondition, entrega o objetivo sem wincondition para ser destruído
			if (targetCandidate == null)
				targetCandidate = noWinTileCandidate;

			// Adiciona o tile na lista de objetivo
			if (targetCandidate != null)
			{
				(targetCandidate.view as TC_TileView).IlluminateBackground(true);
				// The chosen tile, or the fallback when no win-condition tile was found, stays
				// retained, locked and highlighted until FlyToObjective lands on it; a null result
				// adds nothing on this pass.
				targetCandidate.Retain(this, true);
				targetCandidate.Lock();
				objectiveTiles.Add(targetCandidate);
			}

			yield return null;
		}
	}

	protected bool IsValidTarget(DefaultTile target)
	{
		// A target must be a non-combo tile that is destructible and is not moving, destroying,
		// owned, locked or combining, and it must sit on an unlocked board piece or on none.
		bool isValid = target != null && !(target is ComboTileBase) &&
		!target.IsMoving && target.IsDestructible && !target.IsDestroying && target.owner == null && !target.IsLocked
		&& !target.IsTileCombining && (target.BoardPiece == null || (target.BoardPiece != null && !target.BoardPiece.IsLocked));
		return isValid;
	}

	/// <summary>
	/// Empty hook, called on each flying object right after it is created.
	/// </summary>
	protected virtual void CombineWithTrigger(GameObject go = null)
	{
	}
}
