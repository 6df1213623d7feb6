/*
 * Spreads honey outward from a destroyed honey tile. Board pieces are grouped into diamond-shaped
 * rings by Manhattan distance from the tile, up to its HoneyLevel, and the rings turn to honey one
 * after another with a delay between them. Only cells holding a TC_HoneyBoardPiece are affected;
 * other cells are skipped without stopping the spread.
 */
using System.Collections;
using System.Collections.Generic;
using Pelmelio.Core;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Utils;
using UnityEngine;

public class TC_HoneyDestroyElementEffect : BaseDestroyElementEffect
{
	private Dictionary<int, List<Match3BoardPiece>> affectedElementsByLevel = new Dictionary<int, List<Match3BoardPiece>>();

	public override void GetAffectedElements()
	{
		TC_HoneyTile tc_HoneyTile = this.BoardElement as TC_HoneyTile;
		int row = tc_HoneyTile.BoardPiece.BoardPosition.row;
		int col = tc_HoneyTile.BoardPiece.BoardPosition.col;
		this.affectedElementsByLevel.Clear();
		List<Match3BoardPiece> list;
		// Ring i keeps only cells of the (2i+1)-wide square whose |row offset| + |col offset|
		// equals i. With HoneyLevel 1, ring 0 is the tile's own cell and ring 1 is its four
		// orthogonal neighbours, while the diagonals (distance 2) are left out.
		for (int i = 0; i <= tc_HoneyTile.HoneyLevel; i++)
		{
			list = new List<Match3BoardPiece>();
			for (int j = -i; j <= i; j++)
			{
				for (int k = -i; k <= i; k++)
				{
					int newRow = row + j;
					int newCol = col + k;
					int distance = Mathf.Abs(k) + Mathf.Abs(j);
					if (distance == i && Match3BoardGameLogic.Instance.CurrentBoardData.IsValidCoord(newRow, newCol))
					{
						TC_HoneyBoardPiece tc_HoneyBoardPiece = Match3BoardGameLogic.Instance.CurrentBoardData[newRow, newCol] as TC_HoneyBoardPiece;
						if (tc_HoneyBoardPiece != null)
						{
							this.AffectedElements.Add(tc_HoneyBoardPiece);
							list.Add(tc_HoneyBoardPiece);
						}
					}
				}
			}
			this.affectedElementsByLevel[i] = list;
		}
    }

    protected override IEnumerator DestroyAffectedElementsDelayed()
    {
	    // The loop bound comes from affectedRatio, not HoneyLevel. Levels that were never
	    // collected are skipped by ContainsKey, and the wait happens only after a non-empty ring.
	    for (int level = 0; level <= this.affectedRatio; level++)
	    {
		    if (affectedElementsByLevel.ContainsKey(level))
		    {
			    List<Match3BoardPiece> levelElements = this.affectedElementsByLevel[level];
				if (levelElements != null && levelElements.Count > 0)
				{
					for (int i = 0; i < levelElements.Count; i++)
					{
						Match3BoardPiece boardPiece = levelElements[i];
						if (boardPiece != null)
							DestroyAffectedElement(boardPiece);
					}
					yield return new WaitForSeconds(this.delayBetweenDestroyAffectedElements);
				}
			}
	    }
	    this.allElementsDestroyed = true;
	    if (this.destroyEffectAfterAffectedElementsFinished)
	    {
		    this.RaiseOnEffectEnd();
	    }
	}

	protected override void DestroyAffectedElement(Match3BoardElement element, bool forceDestroy = false, bool useEffect = true)
	{
		TC_HoneyBoardPiece tc_HoneyBoardPiece = element as TC_HoneyBoardPiece;
		tc_HoneyBoardPiece.SetState(true);
	}
}
