/*
 * Declares settings and state for a targeted destroy effect and adds no behavior: hit and flying
 * prefabs, a spawn offset, a tile count, a win-condition flag and a set of target tiles.
 */
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Finder;
using DG.Tweening;
using System.Collections.Generic;

public class DestroySecondEffectObjectiveDestroyer : TargetDestroyElementEffect
{
	protected const float FLY_DURATION = 1.0f;

	[Header("Effects")]
	public GameObject hitEffect;
	public GameObject flyingEffect;
	/// <summary>
	/// Equals (0, 0, -3).
	/// </summary>
	protected Vector3 SPAWNER_OFFSET = Vector3.forward * -3;

	public int nTiles = 1;
	public bool wcObjective = true;
	protected HashSet<TC_DefaultTile> objectiveTiles = new HashSet<TC_DefaultTile>();

	protected string combineWithTrigger = string.Empty;
}
