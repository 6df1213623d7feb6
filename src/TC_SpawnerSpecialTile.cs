/*
 * Layered blocker that, when destroyed, spawns a special tile at its cell through
 * TC_SpawnerSpecialTileDestroyElementEffect. The type to spawn is spawnType converted to TileType
 * during initialisation, and the renderer shows it. A special barrel also shows the metal barrel
 * and ignores nearby matches.
 */
using System.Collections.Generic;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.BoardElement.Manager;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using Pelmelio.Serialization;
using Elrivio.Tools.UnityExtensions;
using UnityEngine;
using UnityEngine.Serialization;

public class TC_SpawnerSpecialTile : TC_LayeredBlockerTile
{
	public bool isSpecialBarrel;
	private TileType tileTypeToSpawn;

    public SpecialSpawnType spawnType = SpecialSpawnType.SPECIAL_AIRPLANE;

    public override void InitComponent(bool forceInit = false)
    {
        base.InitComponent(forceInit);
        // The view must be a TC_SpawnerSpecialTileRenderer, since both casts are used without null
        // checks.
        tileTypeToSpawn = ReflectionUtils.ConvertEnum<TileType>(spawnType);
        (view as TC_SpawnerSpecialTileRenderer).SetSpecialToSpawnImage(tileTypeToSpawn);
        if (isSpecialBarrel)
        {
	        (view as TC_SpawnerSpecialTileRenderer).ActivateMetalBarrel();
        }
    }

    protected override void PlayDestructionEffect(AbstractDestroyElementEffect destructionInstance, System.Action endCallback)
    {
	    // The effect instance must be the spawner effect; it receives the type before base
	    // playback runs it.
	    var spawnerDestructionProvider = (destructionInstance as TC_SpawnerSpecialTileDestroyElementEffect);
	    spawnerDestructionProvider.spawnType = this.tileTypeToSpawn;
        base.PlayDestructionEffect(destructionInstance, endCallback);
    }

    public override bool ShouldUseDestructionEffect()
    {
        // Always true, so the win-condition check in TC_DefaultTile never suppresses this tile's
        // effect.
        return true;
    }
    
    public override void NearbyMatchDetected(MatchRuleBase matchRule, List<DefaultTile> tileList)
    {
        if(!isSpecialBarrel)
	        base.NearbyMatchDetected(matchRule, tileList);
    }
}
