using System.Collections.Generic;
using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.BoardElement.Effect;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The board elements' assets: the special tiles the island rules leave (colour bomb,
    /// objective destroyer) with their effects, the blockers and goal tiles, the board pieces,
    /// the goals and move limits, the board controllers and the bordered board template.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>The tile prefabs of the elements, for the Tiles set.</summary>
        static Transform[] ElementTiles()
        {
            return new[]
            {
                ColorBombTile(), ObjectiveDestroyerTile(), LayeredBlockerTile(), ColorBlockerTile(), BarrelTile(),
                HoneyTile(), WineBottleTile(), WineBoxTile(), AccumulatorTile(),
                DropTile(), LayeredTile(), BoxTile(),
            };
        }

        /// <summary>The honey cell, for the BoardPieces set.</summary>
        static Transform[] ElementPieces()
        {
            var honey = new GameObject("HoneyCell");
            honey.layer = LayerMask.NameToLayer("BoardPiece");
            honey.AddComponent<BoxCollider>();
            honey.AddComponent<TC_HoneyBoardPiece>().boardPieceType = BoardPieceType.HONEY;
            var honeyView = Build.Child(honey.transform, "View", true, typeof(TC_HoneyBoardPieceView)).GetComponent<TC_HoneyBoardPieceView>();
            honeyView.honeyLayers = new[] { Build.Child(honeyView.transform, "Honey", false, typeof(SpriteRenderer)) };
            honeyView.destroyEffect = new GameObject("HoneyRemoved", typeof(ParticleSystem));
            return new[] { honey.transform };
        }

        /// <summary>
        /// A cell with layers; in its own set, first of the plain kind, so that the layer goals
        /// show it as their cell.
        /// </summary>
        static Transform LayeredCell()
        {
            var layered = new GameObject("LayeredCell");
            layered.layer = LayerMask.NameToLayer("BoardPiece");
            layered.AddComponent<BoxCollider>();
            layered.AddComponent<LayeredBoardPiece>();
            Build.Child(layered.transform, "View", true, typeof(SpriteRenderer), typeof(TC_DefaultBoardPieceView));
            return layered.transform;
        }

        /// <summary>
        /// The board controllers a level names ("ctrs"), the set of cells with layers and the
        /// bordered board template.
        /// </summary>
        static void RegisterElements()
        {
            Host.RegisterResource("Controllers/TC_ColorAccumulatorController", () => new GameObject("TC_ColorAccumulatorController", typeof(TC_ColorAccumulatorController)).GetComponent<TC_ColorAccumulatorController>());
            Host.RegisterResource("Controllers/TC_TileWineBoxController", () => new GameObject("TC_TileWineBoxController", typeof(TC_TileWineBoxController)).GetComponent<TC_TileWineBoxController>());
            Host.RegisterResource("Controllers/SpawnTilesBoardController", () =>
            {
                // Bottles fall from the spawners while the crates have free slots, one each move.
                var controller = new GameObject("SpawnTilesBoardController").AddComponent<SpawnTilesBoardController>();
                controller.autoInit = true;
                controller.spawnConfiguration = new List<TileSpawnConfiguration>
                {
                    new TileSpawnConfiguration { tileType = TileType.WINE_BOX, tileColor = TileColorType.None, probability = 1f, maxPerMove = 1, maxInBoard = 4 },
                };
                return controller;
            });
            Host.RegisterResource(Sets + "LayeredBoardPieces", () => Set<BoardPieceSet>("LayeredBoardPieces", LayeredCell(), BoardPiece()));
            Host.RegisterResource("GM3Framework/Configuration/BoardTemplates/BorderedBoardTemplate", () =>
            {
                var template = (GameObject)BoardTemplate();
                template.name = "BorderedBoardTemplate";
                template.AddComponent<TC_BorderManager>();
                return template;
            });
        }

        /// <summary>The goals of the elements, for the WinConditions set; some come with their prefab set.</summary>
        static Transform[] ElementWinConditions()
        {
            var layered = new GameObject("DestroyLayeredBlockers").AddComponent<DestroyTilePrefabWinCondition>();
            layered.tilePrefab = DataController.GetConfigSet<TileSet>("Tiles").GetPrefab("TileLayeredBlocker").GetComponent<DefaultTile>();
            layered.CheckTileType = false;
            // This goal takes its count in Awake, before the level's values are set, so the count comes with it.
            var hits = new GameObject("HitLayeredCells").AddComponent<TC_HitBoardPieceWinCondition>();
            hits.MinBoardPieceLayerToDestroy = 8;
            return new[]
            {
                Condition<TC_CombinedWinCondition>(), Condition<TC_DestroyNormalBlockerTileWinCondition>(), Condition<TC_DestroyWineBoxTileWinCondition>(),
                Condition<TC_DestroyColorAccumulatorTileWinCondition>(), Condition<TC_DestroyHoneyBoardPieceWinCondition>(), Condition<TC_DropTileWinCondition>(),
                Condition<TC_HitTileWinCondition>(), hits.transform, Condition<RemoveTileWinCondition>(),
                Condition<DestroyTileLayerWinCondition>(), Condition<DestroyBoardPieceLayerWinCondition>(), layered.transform,
            };
        }

        static Transform[] ElementLoseConditions() => new[] { Condition<TC_TimeLoseCondition>(), Condition<RescueLoseCondition>() };

        static Transform Condition<T>() where T : Component => new GameObject(typeof(T).Name, typeof(T)).transform;

        /// <summary>One border piece per border type, each with its sprite.</summary>
        static Transform[] BorderPrefabs()
        {
            var types = (BorderType[])System.Enum.GetValues(typeof(BorderType));
            return System.Array.ConvertAll(types, type =>
            {
                var go = new GameObject(type.ToString());
                go.AddComponent<Match3ElementBorder>().Match3BorderType = type;
                Build.Child(go.transform, "Sprite", true, typeof(SpriteRenderer));
                return go.transform;
            });
        }

        /// <summary>
        /// The Game scene's part for the elements: the island rules that leave a colour bomb
        /// (9 tiles in a line) and an objective destroyer (6), tried before the existing ones, and
        /// the dynamic difficulty among the controllers (from the second retry on it re-weights the spawns).
        /// </summary>
        public static void AddElements(ColorIslandMatchesFinder finder, ControllerManager manager)
        {
            var difficulty = new GameObject("DynamicDifficultyController").AddComponent<DynamicDifficultyController>();
            difficulty.transform.SetParent(manager.transform, false);
            difficulty.data = ScriptableObject.CreateInstance<DynamicDiffucultyData>();
            difficulty.data.DynamicDifficultyEnabled = true;
            difficulty.data.defaultMinRetries = 1;
            difficulty.data.defaultMaxRetries = 5;
            manager.controllers.Add(difficulty);
            var colorBomb = IslandRule(finder, "MatchRuleIslandColorBomb", 9, TileType.SPECIAL_BOMB_COLOR);
            var destroyer = IslandRule(finder, "MatchRuleIslandObjectiveDestroyer", 6, TileType.SPECIAL_AIRPLANE);
            finder.rules.Insert(0, colorBomb);
            finder.rules.Insert(2, destroyer);
            finder.rules.Insert(0, CombinedRule(finder));
        }

        /// <summary>
        /// Two specials swapped into each other: two rockets clear a cross, a rocket and a bomb a
        /// three-wide cross, the colour bomb turns the board's main colour into the other special,
        /// the objective destroyer drops the other special's blast on a goal tile.
        /// </summary>
        static TC_ComboMatchRuleTilesCombined CombinedRule(ColorIslandMatchesFinder finder)
        {
            var go = new GameObject("ComboMatchRuleTilesCombined");
            go.transform.SetParent(finder.transform, false);
            var rule = go.AddComponent<TC_ComboMatchRuleTilesCombined>();
            rule.MinTiles = 2;
            var tiles = DataController.GetConfigSet<TileSet>("Tiles");
            var row = tiles.GetPrefab("TileRow").GetComponent<TC_DirectionalDestroyTile>();
            var bomb = tiles.GetPrefab("TileBomb").GetComponent<DefaultTile>();
            var spawnByColor = ColorEffect<TC_SpawnByColorElementEffect>("SpawnByColorEffect");
            var dropper = DestroyerEffect<TC_ObjectiveDropperElementEffect>("ObjectiveDropperEffect");
            spawnByColor.effectsToSpawn = new List<SpawnEffectForTile>();
            dropper.effectsToSpawn = new List<SpawnEffectForTile>();
            // It stays until the blast it drops has started, half a second after its end.
            dropper.delayToDestroyEffect = 1f;
            foreach (var type in new[] { TileType.SPECIAL_ROW, TileType.SPECIAL_COLUMN, TileType.SPECIAL_BOMB })
            {
                var special = type == TileType.SPECIAL_BOMB ? bomb.gameObject : tiles.GetPrefab(type == TileType.SPECIAL_ROW ? "TileRow" : "TileColumn").gameObject;
                spawnByColor.effectsToSpawn.Add(new SpawnEffectForTile { sourceTileType = type, effectsRandomToSpawn = new List<GameObject> { special } });
                var blast = type == TileType.SPECIAL_BOMB ? bomb.destroyEffectPrefab : type == TileType.SPECIAL_ROW ? row.RowEffectPrefab : row.ColumnEffectPrefab;
                dropper.effectsToSpawn.Add(new SpawnEffectForTile { sourceTileType = type, effectsRandomToSpawn = new List<GameObject> { blast } });
            }
            var cross = new GameObject("CrossEffect").AddComponent<TC_CrossDestroyElementEffect>();
            cross.delayBetweenDestroyAffectedElements = 0.05f;
            cross.timeToStartDestroyAffectedElements = 0.1f;
            rule.listComboTilesCombination = new List<ComboTilesResult>
            {
                Combination(TileType.SPECIAL_ROW, TileType.SPECIAL_ROW, cross.gameObject),
                Combination(TileType.SPECIAL_ROW, TileType.SPECIAL_COLUMN, cross.gameObject),
                Combination(TileType.SPECIAL_COLUMN, TileType.SPECIAL_COLUMN, cross.gameObject),
                Combination(TileType.SPECIAL_ROW, TileType.SPECIAL_BOMB, cross.gameObject, 2),
                Combination(TileType.SPECIAL_COLUMN, TileType.SPECIAL_BOMB, cross.gameObject, 2),
            };
            foreach (var type in new[] { TileType.SPECIAL_ROW, TileType.SPECIAL_COLUMN, TileType.SPECIAL_BOMB })
            {
                rule.listComboTilesCombination.Add(Combination(TileType.SPECIAL_BOMB_COLOR, type, spawnByColor.gameObject));
                rule.listComboTilesCombination.Add(Combination(TileType.SPECIAL_AIRPLANE, type, dropper.gameObject));
            }
            return rule;
        }

        static ComboTilesResult Combination(TileType first, TileType second, GameObject effect, int affectedRatio = 1)
        {
            return new ComboTilesResult { tilesTypeToCombine = new List<TileType> { first, second }, tileTypeResult = TileType.NotAssigned, effectResultPrefab = effect, master = first, affectedRatio = affectedRatio };
        }

        static MatchRuleIsland IslandRule(ColorIslandMatchesFinder finder, string name, int minTiles, TileType special)
        {
            var go = new GameObject(name);
            go.transform.SetParent(finder.transform, false);
            var rule = go.AddComponent<MatchRuleIsland>();
            rule.MinTiles = minTiles;
            rule.specialTileTypeToSpawn = special;
            return rule;
        }

        /// <summary>A tile whose view is V (the element's own renderer) on a child with a sprite.</summary>
        static T Element<T, V>(string name, TileType type, TileColorType color = TileColorType.None) where T : DefaultTile where V : View
        {
            var go = new GameObject(name);
            go.layer = LayerMask.NameToLayer("BoardTile");
            go.AddComponent<BoxCollider>();
            var tile = go.AddComponent<T>();
            tile.TileType = type;
            tile.TileColor = color;
            go.AddComponent<Move>();
            var view = new GameObject("View");
            view.transform.SetParent(go.transform, false);
            view.AddComponent<SpriteRenderer>();
            view.AddComponent<V>();
            return tile;
        }

        static GameObject Sprite(string name) => new GameObject(name, typeof(SpriteRenderer));

        static Transform ColorBombTile()
        {
            var tile = Element<TC_ColorBombTile, TC_ColorBombTileRenderer>("TileColorBomb", TileType.SPECIAL_BOMB_COLOR);
            tile.destroyEffectPrefab = ColorEffect<TC_DestroyByColorElementEffect>("ColorBombEffect").gameObject;
            return tile.transform;
        }

        /// <summary>The colour bomb's effect: the trail to each tile of its colour and the hit there.</summary>
        static T ColorEffect<T>(string name) where T : TC_DestroyByColorElementEffect
        {
            var effect = new GameObject(name).AddComponent<T>();
            effect.combineEffect = Sprite("CombineEffect");
            effect.trailEffect = new GameObject("Trail");
            Build.Child(effect.trailEffect.transform, "TrailRenderer", true, typeof(TrailRenderer));
            effect.tileHit = new GameObject("TileHit", typeof(ParticleSystem));
            effect.delayTimeForTrail = 0.3f;
            return effect;
        }

        /// <summary>A tile that holds its cell: no movement, out of every colour group, hit by a match next to it.</summary>
        static T Blocker<T, V>(string name, TileType type, TileColorType color, int health) where T : DefaultTile where V : View
        {
            var tile = Element<T, V>(name, type, color);
            Object.DestroyImmediate(tile.GetComponent<Move>());
            tile.Health = health;
            tile.IsUserMoveable = false;
            tile.canBeMatched = false;
            tile.isDestructibleWithNearbyMatches = true;
            return tile;
        }

        static GameObject[] Particles(string name, int count)
        {
            var list = new GameObject[count];
            for (int i = 0; i < count; i++) list[i] = new GameObject(name + i, typeof(ParticleSystem));
            return list;
        }

        /// <summary>The crate-like blocker of three layers, one child each under its layers pivot.</summary>
        static Transform LayeredBlockerTile()
        {
            var tile = Blocker<TC_LayeredBlockerTile, TC_LayeredBlockerRenderer>("TileLayeredBlocker", TileType.EMPTY, TileColorType.None, 3);
            var view = (TC_LayeredBlockerRenderer)tile.GetComponentInChildren<View>();
            view.layersPivot = Build.Child(view.transform, "Layers").transform;
            for (int i = 1; i <= 3; i++) Build.Child(view.layersPivot, "Layer" + i, true, typeof(SpriteRenderer));
            view.hitParticles = Particles("BlockerHit", 4);
            return tile.transform;
        }

        /// <summary>The colour blocker: a match next to it hits it; at one layer left it turns into a plain tile of its colour.</summary>
        static Transform ColorBlockerTile()
        {
            var tile = Blocker<TC_NormalTileBlockerTile, TC_NormalTileBlockerRenderer>("TileColorBlocker", TileType.NORMAL_TILE_BLOCKER, TileColorType.None, 2);
            // It hands its view over to the plain tile it leaves, so it has none left to fly to the goal.
            tile.flyToObjective = false;
            var view = (TC_NormalTileBlockerRenderer)tile.GetComponentInChildren<View>();
            view.layers = new[] { Build.Child(view.transform, "Layer1", true, typeof(SpriteRenderer)), Build.Child(view.transform, "Layer2", true, typeof(SpriteRenderer)) };
            view.tileRenderer = Build.Child(view.transform, "Tile", true, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            view.colors = System.Array.ConvertAll(colors, c => new Sprite { name = "blocker_" + c.ToString().ToLowerInvariant() });
            view.hitParticles = Particles("ColorBlockerHit", 3);
            return tile.transform;
        }

        /// <summary>The barrel: two rings; when it breaks, its effect leaves a bomb in its cell.</summary>
        static Transform BarrelTile()
        {
            var tile = Blocker<TC_SpawnerSpecialTile, TC_SpawnerSpecialTileRenderer>("TileBarrel", TileType.EMPTY, TileColorType.NoColor, 2);
            tile.spawnType = SpecialSpawnType.SPECIAL_BOMB;
            tile.destroyEffectPrefab = new GameObject("BarrelEffect", typeof(TC_SpawnerSpecialTileDestroyElementEffect));
            var view = (TC_SpawnerSpecialTileRenderer)tile.GetComponentInChildren<View>();
            view.specialImg = Build.Child(view.transform, "Special", true, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            view.specialsByType = new[] { new TC_SpawnerSpecialTileRenderer.MaterialByTileType { tileType = TileType.SPECIAL_BOMB, image = new Sprite { name = "barrel_bomb" } } };
            view.metalVersion = new[] { new Sprite { name = "metal_ring1" }, new Sprite { name = "metal_ring2" } };
            view.destructionEffect = new GameObject("BarrelBroken", typeof(ParticleSystem));
            view.barrels = new SpawnSpecialBarrel[2];
            for (int n = 1; n <= 2; n++)
            {
                var barrel = Build.Child(view.transform, "Barrel" + n, true, typeof(SpawnSpecialBarrel)).GetComponent<SpawnSpecialBarrel>();
                barrel.nLayers = n;
                barrel.rings = new GameObject[n];
                for (int i = 0; i < n; i++) barrel.rings[i] = Build.Child(barrel.transform, "Ring" + i, true, typeof(SpriteRenderer));
                barrel.effectsDestroyBarrel = Particles("RingBroken", n);
                view.barrels[n - 1] = barrel;
            }
            return tile.transform;
        }

        /// <summary>The honey pot: two layers (the covers that fall off); when it breaks its honey spreads over the honey cells around it.</summary>
        static Transform HoneyTile()
        {
            var tile = Blocker<TC_HoneyTile, TC_HoneyTileRenderer>("TileHoney", TileType.HONEY, TileColorType.None, 2);
            var effect = new GameObject("HoneyEffect").AddComponent<TC_HoneyDestroyElementEffect>();
            effect.affectedRatio = 2;
            tile.destroyEffectPrefab = effect.gameObject;
            var view = (TC_HoneyTileRenderer)tile.GetComponentInChildren<View>();
            view.layersPivot = Build.Child(view.transform, "Layers").transform;
            Build.Child(view.layersPivot, "Pot", true, typeof(SpriteRenderer));
            Build.Child(view.layersPivot, "Covered", true, typeof(SpriteRenderer));
            view.covers = new[] { Build.Child(view.transform, "Cover", true, typeof(SpriteRenderer), typeof(PhysicsComponent)) };
            view.destroyEffect = new GameObject("HoneyBroken", typeof(ParticleSystem));
            return tile.transform;
        }

        /// <summary>The bottle: it falls like a tile and is picked up by a match next to it, into the open crate.</summary>
        static Transform WineBottleTile()
        {
            var tile = Element<TC_TileWineBottle, TC_TileWineBottleRenderer>("TileWineBottle", TileType.WINE_BOTTLE);
            tile.canBeMatched = false;
            tile.isDestructibleWithNearbyMatches = true;
            var view = (TC_TileWineBottleRenderer)tile.GetComponentInChildren<View>();
            view.rendererAnimator = view.gameObject.AddComponent<Animator>();
            view.flyAnimationTime = 0.5f;
            return tile.transform;
        }

        /// <summary>
        /// The crate: four slots, each with its pivot; only bottles break it (a landing bottle is
        /// its hit), and it caps the bottles the spawn box controller lets fall by its free slots.
        /// </summary>
        static Transform WineBoxTile()
        {
            var tile = Blocker<TC_TileWineBox, TC_TileWineBoxRenderer>("TileWineBox", TileType.WINE_BOX, TileColorType.None, 3);
            tile.isDestructibleWithNearbyMatches = false;
            tile.IsDestructible = false;
            var spawn = tile.gameObject.AddComponent<TC_SpawnTilesBoxBehaviour>();
            spawn.tileTypeToSpawn = TileType.WINE_BOTTLE;
            var view = (TC_TileWineBoxRenderer)tile.GetComponentInChildren<View>();
            view.rendererAnimator = view.gameObject.AddComponent<Animator>();
            view.coverClose = Build.Child(view.transform, "Cover", true, typeof(SpriteRenderer));
            view.bottles = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                view.bottles[i] = Build.Child(view.transform, "Bottle" + i, false, typeof(SpriteRenderer));
                Build.Child(view.bottles[i].transform, "Pivot");
            }
            view.addBottleParticlesPrefab = new GameObject("BottleAdded", typeof(ParticleSystem));
            view.addBottleAnimationDuration = 0.3f;
            return tile.transform;
        }

        /// <summary>A colour accumulator: it takes a hit for each tile of its colour destroyed while it is active.</summary>
        static Transform AccumulatorTile()
        {
            var tile = Blocker<TC_ColorAccumulatorTile, TC_TileView>("TileAccumulator", TileType.COLOR_ACCUMULATOR, TileColorType.None, 1);
            tile.hits = 3;
            tile.isDestructibleWithNearbyMatches = false;
            tile.IsDestructible = false;
            return tile.transform;
        }

        /// <summary>The tile to bring down: it falls, no match or blast takes it, it leaves at the last row.</summary>
        static Transform DropTile()
        {
            var tile = Element<TC_TileDrop, TC_TileView>("TileDrop", TileType.RESCUE_1);
            tile.canBeMatched = false;
            tile.IsDestructible = false;
            return tile.transform;
        }

        /// <summary>The core's tile with layers: a match next to it takes one off.</summary>
        static Transform LayeredTile()
        {
            return Blocker<LayeredTile, TC_TileView>("TileLayered", TileType.EMPTY, TileColorType.White, 2).transform;
        }

        /// <summary>The core's box: a match next to it breaks it, and its spawn rule leaves a row blaster in its cell.</summary>
        static Transform BoxTile()
        {
            var tile = Blocker<BoxTile, TC_TileView>("TileBox", TileType.EMPTY, TileColorType.Orange, 1);
            tile.spawnRule = new TileSpawnRule { ruleEntries = new List<RuleEntry> { new RuleEntry(TileType.SPECIAL_ROW, TileColorType.None) { randomType = false, randomColor = false } } };
            return tile.transform;
        }

        /// <summary>The objective destroyer with its specials pivot (a swap with a bomb or a line shows one).</summary>
        static Transform ObjectiveDestroyerTile()
        {
            var tile = Element<TC_ObjectiveDestroyerTile, TC_ObjectiveDestroyerRenderer>("TileObjectiveDestroyer", TileType.SPECIAL_AIRPLANE);
            var pivot = Build.Child(tile.transform, "Specials");
            Build.Child(pivot.transform, "BombTile", false, typeof(SpriteRenderer));
            Build.Child(pivot.transform, "DirectionalDestroyTile", false, typeof(SpriteRenderer));
            tile.goSpecialsPivot = pivot.transform;
            tile.destroyEffectPrefab = DestroyerEffect<TC_ObjectiveDestroyerElementEffect>("ObjectiveDestroyerEffect").gameObject;
            return tile.transform;
        }

        /// <summary>Its effect: the blast (first child), its particles, the flying piece and the hit at the goal tile.</summary>
        static T DestroyerEffect<T>(string name) where T : TC_ObjectiveDestroyerElementEffect
        {
            var go = new GameObject(name);
            Build.Child(go.transform, "Bomb", true, typeof(SpriteRenderer));
            Build.Child(go.transform, "Explosion", true, typeof(ParticleSystem));
            var effect = go.AddComponent<T>();
            effect.flyingEffect = Sprite("FlyingDestroyer");
            Build.Child(effect.flyingEffect.transform, "BombTile", false, typeof(SpriteRenderer));
            Build.Child(effect.flyingEffect.transform, "DirectionalDestroyTile", false, typeof(SpriteRenderer));
            effect.hitEffect = new GameObject("DestroyerHit", typeof(ParticleSystem));
            return effect;
        }
    }
}
