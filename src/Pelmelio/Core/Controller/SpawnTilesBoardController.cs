/*
 * Decides, each time a spawner is about to drop a tile, whether to force a configured special tile
 * into it. The configurations take turns in round-robin order, and each new move or power-up use
 * advances to the next one and clears the per-move count. A spawn is allowed only if it passes a
 * random roll, the spawner accepts that tile type, the board and queue count is under the cap, the
 * per-move limit is not reached and the matching win condition still needs tiles. Queued tiles
 * leave the queue when they attach to the board, so the board and queue totals together cover
 * tiles that are already on their way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelmelio.Core.Controller
{
    [Serializable]
    public class TileSpawnConfiguration
    {
        public TileType tileType;
        public TileColorType tileColor;
        public float probability = 1f;

        /// <summary>
        /// Maximum forced spawns within one move; the controller compares it with a counter that
        /// resets every move.
        /// </summary>
        public int maxPerMove;
        public int maxInBoard;

        [HideInInspector]
        public DefaultTile cachedTile;

        /// <summary>
        /// Tiles already on the board of the same typeID as cachedTile. Entries are removed when
        /// they finish being destroyed, and their behaviours' counts feed
        /// GetMaxPossiblesTilesInBoard.
        /// </summary>
        public List<DefaultTile> cachedSourceTiles;

        [HideInInspector]
        public SpawnTilesBoardControllerBehaviour configSpawnerBehaviour;

        protected void LinkEvents()
        {
            Match3BoardElement.OnEndElementDestroy += Match3BoardElement_OnEndElementDestroy;
        }
        public void UnlinkEvents()
        {
            Match3BoardElement.OnEndElementDestroy -= Match3BoardElement_OnEndElementDestroy;
        }

        private void Match3BoardElement_OnEndElementDestroy(Match3BoardElement element)
        {
            // Elements that are not DefaultTile become null after the cast and are ignored.
            if (cachedSourceTiles.Contains(element as DefaultTile))
            {
                cachedSourceTiles.Remove(element as DefaultTile);
            }
        }

        public void Init()
        {
            //Set num tiles in board for this object
            ProbabilisticBoardController boardController = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController;
            // When the prefab carries a SpawnTilesBoardControllerBehaviour, the cap is registered
            // for the tile that behaviour spawns, not for the configured tile itself.
            cachedTile = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetTile<DefaultTile>(tileType, tileColor);
            if (cachedTile != null)
            {
                configSpawnerBehaviour = cachedTile.GetComponent<SpawnTilesBoardControllerBehaviour>();
                if (configSpawnerBehaviour != null)
                {
                    DefaultTile configTile = configSpawnerBehaviour.GetSpawnTile();
                    boardController.SetMaxInBoad(configTile.TileType, configTile.TileColor ,maxInBoard);
                }
                else
                {
                    boardController.SetMaxInBoad(tileType, tileColor, maxInBoard);
                }
            }


            cachedSourceTiles = new List<DefaultTile>();
            if (cachedTile != null)
            {
                //FIND SOURCE TILE
                Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll(piece =>
                {
                    // Matching uses typeID, so any board tile of the same type and color id as the
                    // prefab counts as a source.
                    if (piece != null && piece.Tile != null && piece.Tile.typeID == cachedTile.typeID)
                    {
                        cachedSourceTiles.Add(piece.Tile);
                    }
                }, true);
            }
            else
            {
                Debug.LogError("[TileSpawnConfiguration] ERROR cachedTile NULL");
            }

            UnlinkEvents();
            LinkEvents();
        }

        private void OnDestroy()
        {
            UnlinkEvents();
        }

        /// <summary>
        /// A behaviour on the configured tile replaces it with the tile the behaviour spawns, so
        /// every check downstream is made against that tile.
        /// </summary>
        public DefaultTile GetSpawnTile()
        {
            if (configSpawnerBehaviour != null)
            {
                return configSpawnerBehaviour.GetSpawnTile();
            }
            return cachedTile;
        }

        /// <summary>
        /// Without a behaviour this is just maxInBoard. With one, it is the sum of the sources' own
        /// limits capped by maxInBoard. For example, two sources allowing 2 each with maxInBoard 3
        /// give min(4, 3) = 3, and with no sources left it gives 0.
        /// </summary>
        public int GetMaxPossiblesTilesInBoard()
        {
            int maxInBoard = this.maxInBoard;
            if (configSpawnerBehaviour != null)
            {
                int amountInBehaviour = 0;
                foreach (DefaultTile sourceTile in cachedSourceTiles)
                {
                    SpawnTilesBoardControllerBehaviour sourceTileController =
                        sourceTile.GetComponent<SpawnTilesBoardControllerBehaviour>();
                    if (sourceTileController != null)
                    {
                        amountInBehaviour += sourceTileController.GetMaxInBoardTiles();
                    }
                }

                maxInBoard = Mathf.Min(amountInBehaviour, this.maxInBoard);
            }
          
            return maxInBoard;
        }

        protected int GetSourceTilesInBoard()
        {
           int numTilesInBoard = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController.NumTilesInBoardOfColor(cachedTile);
            return numTilesInBoard;
        }
    }


    /// <summary>
    /// Subscribes to game events only once the game starts, and removes all of those subscriptions
    /// again in Clean.
    /// </summary>
    public class SpawnTilesBoardController : AbstractBoardController
    {
        protected ProbabilisticBoardController probabilisticBoardController;

        public List<TileSpawnConfiguration> spawnConfiguration;

        /// <summary>
        /// typeIDs of tiles forced during the current move that have not yet attached to the board.
        /// </summary>
        protected List<int> currentSpawnQueue = new List<int>();
        /// <summary>
        /// Index into spawnConfiguration for the current move. It stays at -1 until the first move,
        /// so no rule applies before then.
        /// </summary>
        protected int currentIndex;
        /// <summary>
        /// Forced spawns made during the current move, checked against maxPerMove.
        /// </summary>
        protected int currentSpawnQueueCounter;


        public override void InitializeController()
        {
            base.InitializeController();
            currentIndex = -1;
            Match3BoardGameLogic.OnStartGame += Match3BoardGameLogic_OnStartGame;
        }

        public override void Clean()
        {
            Match3BoardGameLogic.OnStartGame -= Match3BoardGameLogic_OnStartGame;

            // The singleton checks keep teardown from touching game objects that are already
            // destroyed or were never created.
            if (Singleton<Match3BoardGameLogic>.IsInstanceValid)
            {
                Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition.OnNewMove -= HandleOnNewMove;
            }

            if (Singleton<ControllerManager>.IsInstanceValid)
            {
                PowerUpsController powerUpsController =
                    Singleton<ControllerManager>.Instance.GetController<PowerUpsController>();
                if (powerUpsController != null)
                {
                    powerUpsController.OnPowerUpUsed -= HandleOnOnPowerUpUsed;
                }
            }

            TileSpawnerBehaviour.OnTryingSpawnTile -= TileSpawnerBehaviour_OnTryingSpawnTile;
            DefaultTile.OnAnyTileAttachedToBoard -= DefaultTile_OnAnyTileAttachedToBoard;
            foreach (TileSpawnConfiguration configuration in spawnConfiguration)
            {
                configuration.UnlinkEvents();
            }

            base.Clean();
        }

        /// <summary>
        /// Hooks are added here rather than in InitializeController because the board data and lose
        /// condition they read are available only once the game has started.
        /// </summary>
        private void Match3BoardGameLogic_OnStartGame()
        {
            Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition.OnNewMove += HandleOnNewMove;
            Singleton<ControllerManager>.Instance.GetController<PowerUpsController>().OnPowerUpUsed += HandleOnOnPowerUpUsed;
            TileSpawnerBehaviour.OnTryingSpawnTile += TileSpawnerBehaviour_OnTryingSpawnTile;
            DefaultTile.OnAnyTileAttachedToBoard += DefaultTile_OnAnyTileAttachedToBoard;
            probabilisticBoardController = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ProbabilisticBoardController;

            InitTilesConfig();
        }

        

        protected virtual void HandleOnNewMove()
        {
            IncrementMove();
        }

        /// <summary>
        /// Using a power-up counts as a move, so it also moves on to the next configuration.
        /// </summary>
        protected virtual void HandleOnOnPowerUpUsed(string powerUpId)
        {
            IncrementMove();
        }

        private void DefaultTile_OnAnyTileAttachedToBoard(DefaultTile tile)
        {
            // Removes a single queued entry, so the queued count drops as the board count rises
            // and the tile is never counted twice.
            if (currentSpawnQueue.Contains(tile.typeID))
            {
                currentSpawnQueue.Remove(tile.typeID);
            }
        }

        private void TileSpawnerBehaviour_OnTryingSpawnTile(TileSpawnerBehaviour tileSpawnerBehaviour)
        {
            // This guard keeps out an empty list and the -1 index before the first move.
            if (spawnConfiguration != null 
                && spawnConfiguration.Count > 0 
                && currentIndex >= 0 && currentIndex < spawnConfiguration.Count)
            {
                // The checks short-circuit in order, so the random roll is taken before the
                // cheaper eligibility checks, and a spawn that is approved is queued at once.
                if (CheckProbability(spawnConfiguration[currentIndex])
                    && CanSpawnTileTypeInSpawner(spawnConfiguration[currentIndex], tileSpawnerBehaviour)
                    && CheckTilesInBoardFor(spawnConfiguration[currentIndex]) 
                    && currentSpawnQueueCounter < spawnConfiguration[currentIndex].maxPerMove 
                    && WinConditionsAllowSpawnTile(spawnConfiguration[currentIndex]))
                {
                    CreateTileSpawnRuleFor(spawnConfiguration[currentIndex], tileSpawnerBehaviour);
                    AddElementToQueue(spawnConfiguration[currentIndex]);
                }
            }
        }

        /// <summary>
        /// Cycles through the configurations: with 3 entries the index goes 0, 1, 2, 0. Each move
        /// also clears the per-move counter and the queue.
        /// </summary>
        protected void IncrementMove()
        {
            currentIndex++;
            if (currentIndex >= spawnConfiguration.Count)
            {
                currentIndex = 0;
            }

            currentSpawnQueueCounter = 0;
            currentSpawnQueue.Clear();
        }

        protected bool CheckProbability(TileSpawnConfiguration spawnConfiguration)
        {
            // The sample is the product of two uniform values, which skews it toward zero, so a
            // roll passes more often than probability alone suggests. For 0.5 the pass rate is
            // about 0.85.
            float sample = UnityEngine.Random.value * UnityEngine.Random.Range(0f,1f); 
            return sample < spawnConfiguration.probability;
        }

        /// <summary>
        /// Builds a rule with one fixed entry, with no random type or color and no minimum delay,
        /// so the spawner will produce exactly this tile.
        /// </summary>
        protected void CreateTileSpawnRuleFor(TileSpawnConfiguration spawnConfiguration, TileSpawnerBehaviour tileSpawnerBehaviour)
        {
            var spawnTile = spawnConfiguration.GetSpawnTile();
            TileSpawnRule tileSpawnRule = new TileSpawnRule();
            RuleEntry ruleEntry = new RuleEntry(spawnTile.TileType, spawnTile.TileColor);
            ruleEntry.randomType = false;
            ruleEntry.randomColor = false;
            ruleEntry.minDelayForceSpawnRules = 0;
            tileSpawnRule.ruleEntries = new List<RuleEntry>();
            tileSpawnRule.ruleEntries.Add(ruleEntry);

            tileSpawnerBehaviour.SetSpawnRule(tileSpawnRule);
        }

        protected void AddElementToQueue(TileSpawnConfiguration spawnConfiguration)
        {
            currentSpawnQueueCounter++;
            currentSpawnQueue.Add(spawnConfiguration.GetSpawnTile().typeID);
        }

        /// <summary>
        /// Counts tiles on the board plus those queued and not yet attached. For example, a cap of
        /// 3 with 1 on the board and 1 queued gives 2 &lt; 3, so the spawn is allowed.
        /// </summary>
        protected bool CheckTilesInBoardFor(TileSpawnConfiguration spawnConfiguration)
        {
            //NUMBER OF TILES (INTERMEDIATES include) IN BOARD
            int numTilesInBoard = GetNumberOfTilesInBoard(spawnConfiguration.GetSpawnTile()) + GetNumberOfTilesInQueue(spawnConfiguration.GetSpawnTile());
            bool result = numTilesInBoard < spawnConfiguration.GetMaxPossiblesTilesInBoard();
            return result;
        }

        /// <summary>
        /// Only tile types listed on the spawner may be forced into it. A missing spawn tile blocks
        /// the spawn.
        /// </summary>
        protected bool CanSpawnTileTypeInSpawner(TileSpawnConfiguration tileSpawnConfiguration, TileSpawnerBehaviour spawner)
        {
            DefaultTile spawnTile = tileSpawnConfiguration.GetSpawnTile();
            if (spawnTile == null)
            {
                return false;
            }

            return spawner.possibleSpecialTilesTypes.Contains(spawnTile.TileType);
        }
        protected int GetNumberOfTilesInBoard(DefaultTile tile)
        {
            return probabilisticBoardController.NumTilesInBoardOfColor(tile);
        }

        protected int GetNumberOfTilesInQueue(DefaultTile tile)
        {
            int numTilesInQueue = 0;

            foreach (int tileToSearch in currentSpawnQueue)
            {
                if (tileToSearch == tile.typeID)
                {
                    numTilesInQueue++;
                }
            }

            return numTilesInQueue;
        }

        /// <summary>
        /// A missing win condition is logged but still allows the spawn. A completed condition, or
        /// one with no objectives left to fill, blocks it.
        /// </summary>
        protected bool WinConditionsAllowSpawnTile(TileSpawnConfiguration spawnConfiguration)
        {
            AbstractWinCondition winCondition = null;
            Singleton<Match3BoardGameLogic>.Instance.CurrentWinCondition.ContainsTileOf(spawnConfiguration.tileType, spawnConfiguration.tileColor, out winCondition);
            if (winCondition == null)
            {
                Debug.LogError("[SpawnTilesBoardController] WIN CONDITION NULL");
            }
            if (winCondition != null)
            {
                if (winCondition.isCompleted || (!winCondition.isCompleted && WinConditionTilesLeft(winCondition, spawnConfiguration) <= 0))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// When the spawned tile is the configured type, the remainder is objectives left minus
        /// tiles already on the board, so 5 left with 3 on the board gives 2. When a behaviour
        /// substitutes another tile, the board cap stands in for it.
        /// </summary>
        private int WinConditionTilesLeft(AbstractWinCondition winCondition, TileSpawnConfiguration spawnConfiguration)
        {
            if (spawnConfiguration.GetSpawnTile().TileType == spawnConfiguration.tileType)
            {
                return winCondition.GetObjectivesLeft() - GetNumberOfTilesInBoard(spawnConfiguration.GetSpawnTile());
            }

            return spawnConfiguration.GetMaxPossiblesTilesInBoard();
        }
        protected void InitTilesConfig()
        {
            foreach (TileSpawnConfiguration configuration in spawnConfiguration)
            {
                configuration.Init();
            }
        }
    }
}
