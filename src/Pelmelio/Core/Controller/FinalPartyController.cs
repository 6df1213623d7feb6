/*
 * Runs an end-of-level sequence for move-limited levels. Play checks the lose condition, records
 * the moves left and starts one coroutine. That coroutine can first destroy the combos already on
 * the board, then sends one traveller object per remaining move from comboInitPos to a random
 * normal tile, turns each reached tile into a random combo, and finally destroys combos until none
 * remain. currentSpawners goes up for each traveller launched and down when it arrives, and the
 * coroutine waits for it to reach zero before clearing the board. Skip stops every coroutine,
 * unhooks pending travellers and ends through the SkipAction hook. InitializeController must run
 * before Play so the traveller and combo lists exist.
 */
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Data;
using Pelmelio.Core.Data.Condition;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.Controller
{
    public class FinalPartyController : AbstractController
    {
        /// <summary>
        /// Raised once Play has passed its lose-condition check, before the sequence coroutine
        /// starts.
        /// </summary>
        public System.Action OnFinalPartyStarted;
        public System.Action OnFinalPartyFinished;
        /// <summary>
        /// Raised by Skip before the skip sequence runs; OnFinalPartyFinished still follows, so
        /// listeners see both events.
        /// </summary>
        public System.Action OnFinalPartySkipped;

        /// <summary>
        /// True from a successful Play until the sequence or the skip sequence finishes; Skip does
        /// nothing while it is false.
        /// </summary>
        [HideInInspector]
        public bool isRunning;

        /// <summary>
        /// When true, combos already on the board are destroyed before any new ones are spawned.
        /// </summary>
        public bool destroyRemainingCombosBefore = true;
        /// <summary>
        /// Delay in seconds after the sequence ends before combos are switched off in the level
        /// config; zero or less leaves them enabled.
        /// </summary>
        public float timeDisableCombos = 3.0f;
        public float timeBetweenTilesDestruction = 1.0f;
        public float timeBetweenSpawnedTilesDestruction = 1.0f;
        public float timeBetweenTilesSpawning = 1.0f;
        public Transform comboInitPos;
        public GameObject traveller;
        public List<TileType> allowedTileTypesToSpawn;
        public float delayToStart = 0;
        /// <summary>
        /// Upper bound in seconds on waiting for the board to settle after a destruction pass; once
        /// it is exceeded an error is logged and the wait ends anyway.
        /// </summary>
        public float maxPendingActionsTimeout = 5.0f;

        /// <summary>
        /// Snapshot of the moves left, taken in Play; SpawnCombosPerMove runs this many iterations.
        /// </summary>
        protected int remainingMoves;
        protected Match3BoardRenderer boardRenderer;
        /// <summary>
        /// Combo tiles the provider offers, filtered by allowedTileTypesToSpawn; ClearAll sets it
        /// to null, which makes GetRandomComboTile report none.
        /// </summary>
        protected List<DefaultTile> availableCombos;
        /// <summary>
        /// Every combo spawned on a traveller's arrival, kept until ClearAll.
        /// </summary>
        protected List<DefaultTile> newCombosAdded;
        /// <summary>
        /// Travellers launched but not yet arrived; the main coroutine waits for this to reach
        /// zero.
        /// </summary>
        protected int currentSpawners;
        protected List<FinalPartySpawnComboTraveller> travellers;

        bool destroyingCombos = false;

        /// <summary>
        /// True while DestroyRemainingCombos is destroying tiles and waiting for the board to
        /// settle.
        /// </summary>
        public bool DestroyingCombos  { get => destroyingCombos; }

        protected override void OnDestroy()
        {
            Clean();
            // OnAnyElementDestroyed is static, so without this removal it would keep calling this
            // component after it is destroyed.
            UnsubscribeEvents();
        }

        public override void InitializeController()
        {
            SubscribeEvents();

            travellers = new List<FinalPartySpawnComboTraveller>();
            newCombosAdded = new List<DefaultTile>();
        }
        
        public virtual void Play(bool spawnComboTiles = true, TileType [] spawnComboTypeFilterList = null)
        {
            // Computed before the permission check, so it is refreshed on every call even when the
            // party does not start.
            availableCombos = GetAvailableComboTilesToSpawn();

            if (IsAllowedToPlayFinalParty())
            {
                // Valid only after IsAllowedToPlayFinalParty succeeded, since GetRemainingMoves
                // casts to one of the two move-based lose conditions.
                remainingMoves = GetRemainingMoves(); 
                boardRenderer = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer;
                isRunning = true;
                currentSpawners = 0;

                if (null != OnFinalPartyStarted)
                {
                    OnFinalPartyStarted();
                }

                StartCoroutine(ExecuteCoroutine());
            }
        }
        
        public virtual void Skip()
        {
            if (!isRunning)
            {
                return;
            }

            // Stops the main sequence, any spawning loop and a pending DisableCombos delay alike.
            StopAllCoroutines();
            destroyingCombos = false;
            ClearAll();

            if (null != OnFinalPartySkipped)
            {
                OnFinalPartySkipped();
            }

            StartCoroutine(StartSkipSequence());
        }

        /// <summary>
        /// Empty hook called through the static event for every destroyed board element, not only
        /// combos; subclasses override it.
        /// </summary>
        public virtual void ComboTileDestroyed(Match3BoardElement tile)
        {
        }

        protected virtual void SubscribeEvents()
        {
            Match3BoardElement.OnAnyElementDestroyed += ComboTileDestroyed;            
        }

        protected virtual void UnsubscribeEvents()
        {
            Match3BoardElement.OnAnyElementDestroyed -= ComboTileDestroyed;
        }

        /// <summary>
        /// The steps run strictly in order; DisableCombos is started but not awaited, so
        /// OnFinalPartyFinished fires before combos are switched off.
        /// </summary>
        IEnumerator ExecuteCoroutine()
        {
            yield return StartCoroutine(BeforeFinalPartyActions());

            yield return new WaitForSeconds(delayToStart);

            if (destroyRemainingCombosBefore)
            {
                yield return StartCoroutine(DestroyRemainingCombos(timeBetweenTilesDestruction));
            }
            yield return StartCoroutine(SpawnCombosPerMove());
            // Travellers arrive on their own schedule, so the board is not cleared until every
            // launched one has reached its tile.
            yield return new WaitUntil(() => currentSpawners <= 0);
            yield return new WaitForSeconds(1.0f);
            yield return StartCoroutine(DestroySpawnedCombos());
            
            if(timeDisableCombos > 0)
            {
                StartCoroutine(DisableCombos(timeDisableCombos));
            }         

            isRunning = false;

            if (null != OnFinalPartyFinished)
            {
                OnFinalPartyFinished();
            }
        }

        IEnumerator DisableCombos(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ConfigLevel.CombosEnabled = false;
        }

        /// <summary>
        /// Scans every board piece and returns the tiles that are ComboTileBase instances; an empty
        /// list means no combos remain.
        /// </summary>
        protected List<DefaultTile> GetRemainingCombos()
        {
            var remainingComboTiles = new List<DefaultTile>();
            var boardLogic = Singleton<Match3BoardGameLogic>.Instance;
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll(boardPiece =>
            {
                if (boardPiece.Tile != null && boardPiece.Tile is ComboTileBase)
                {
                    remainingComboTiles.Add((boardPiece.Tile as ComboTileBase));                                                   
                }
            });
            
            return remainingComboTiles;
        }

        protected virtual List<DefaultTile> GetAvailableComboTilesToSpawn()
        {
            var availableCombosOutput = new List<DefaultTile>();
            var availableCombosInput = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.Provider.GetAvailableCombos();
            if(availableCombosInput == null)
            {
                return availableCombosOutput;
            }

            // An empty or null allowed list means no filtering: the provider's own list object is
            // returned, not a copy.
            if (allowedTileTypesToSpawn != null && allowedTileTypesToSpawn.Count > 0)
            {
                for (int i = 0; i < availableCombosInput.Count; i++)
                {
                    if(allowedTileTypesToSpawn.Contains(availableCombosInput[i].TileType))
                    {
                          availableCombosOutput.Add(availableCombosInput[i]);                            
                    }                 
                }
            }
            else
            {
                availableCombosOutput = availableCombosInput;
            }

            return availableCombosOutput;
        }

        /// <summary>
        /// Only the two move-based lose conditions allow the party, because the sequence spends
        /// leftover moves.
        /// </summary>
        protected virtual bool IsAllowedToPlayFinalParty()
        {
            return Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition is MoveLoseCondition
                || Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition is RescueLoseCondition;
        }

        protected virtual int GetRemainingMoves()
        {
            return Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition is MoveLoseCondition ?
                (Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition as MoveLoseCondition).MovesLeft
                : (Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition as RescueLoseCondition).MovesLeft;
        }

        protected virtual IEnumerator DestroyRemainingCombos(float timeBetweenDestroy=0)
        {
            if(!destroyRemainingCombosBefore)
            {
                yield return null;
            }

            destroyingCombos = true;

            // Get all the renaining combo list
            var comboTilesList = GetRemainingCombos();
            if (comboTilesList.Count>0)
            {
                // Tiles are destroyed one at a time with timeBetweenDestroy seconds between them,
                // so four combos at 1 second take about four seconds before the settling wait.
                foreach(var comboTile in comboTilesList)
                {
                    if (comboTile != null)
                    {
                        comboTile.Destroy(this, true, true);
                        if (timeBetweenDestroy > 0)
                        {
                            yield return new WaitForSeconds(timeBetweenDestroy);
                        } 
                    }
                }

                // The board must report stable with no pending tile actions for 0.1 seconds of
                // frame time in a row; any unsettled frame resets timeStable to zero.
                float timeStable = 0;
                float minTimeStable = 0.1f;
                float timePendingActions = 0;

                // Recall renaining combos tilse to check if miss ones
                while (timeStable < minTimeStable)
                {
                    if (Singleton<StabilityChecker>.Instance.IsStable()
                        && !Singleton<Match3BoardGameLogic>.Instance.CheckAnyTilePendingAction())
                    {                        
                        timeStable += Time.deltaTime;
                    }
                    else
                    {
                        timeStable = 0;
                    }

                    yield return new WaitForEndOfFrame();

                    // timePendingActions is never reset, so with maxPendingActionsTimeout at 5 the
                    // wait ends about five seconds after it began even if the board keeps
                    // changing.
                    timePendingActions += Time.deltaTime;
                    if (timePendingActions>maxPendingActionsTimeout)
                    {
                        Debug.LogError("TIMEOUT Pending Actions with board unestable");
                        // Setting timeStable to the minimum ends the while loop at its next check.
                        timeStable = minTimeStable;
                        yield return null;
                    }
                }
            }

            destroyingCombos = false;

            yield return null;
        }

        protected virtual IEnumerator DestroySpawnedCombos()
        {
            var remainingComboTiles = GetRemainingCombos();

            // Repeats full destruction passes, rescanning the board after each one, until a scan
            // finds no combo tiles.
            do
            {
                yield return StartCoroutine(DestroyRemainingCombos(timeBetweenSpawnedTilesDestruction));
                remainingComboTiles = GetRemainingCombos();

            } while (remainingComboTiles.Count > 0);
        }

        /// <summary>
        /// Each iteration spends one move through NewMove even when no candidate piece is left; for
        /// example, 5 moves and 3 candidates launch 3 travellers and call NewMove 5 times.
        /// </summary>
        protected virtual IEnumerator SpawnCombosPerMove()
        {
            if (remainingMoves > 0)
            {
                // Gathered once; GetRandomBoardPiece removes each pick, so no piece receives two
                // travellers.
                var candidates = GetBoardPieceCandidates();

                for (var i = 0; i < remainingMoves; i++)
                {
                    var randomBoardPiece = GetRandomBoardPiece(candidates);
                    if (randomBoardPiece != null)
                    {
                        var newSpawnComboTile = Instantiate(traveller, comboInitPos.position, Quaternion.identity);

                        var newSpawnComboTileBehaviourItem = newSpawnComboTile.GetComponent<FinalPartySpawnComboTraveller>();
                        travellers.Add(newSpawnComboTileBehaviourItem);
                        
                        newSpawnComboTileBehaviourItem.fromPosition = comboInitPos.position;
                        newSpawnComboTileBehaviourItem.toPosition = randomBoardPiece.gameObject.transform.position;
                        newSpawnComboTileBehaviourItem.boardPieceToPosition = randomBoardPiece;
                        newSpawnComboTileBehaviourItem.OnBoardpieceReached += AttachToBoardNewComboTile;

                        newSpawnComboTileBehaviourItem.Init();

                        // Matched by the decrement in AttachToBoardNewComboTile when this
                        // traveller arrives.
                        currentSpawners++;

                        // The wait happens only after a launch; iterations with no piece left run
                        // without delay.
                        yield return new WaitForSeconds(timeBetweenTilesSpawning);
                    }

                    Singleton<Match3BoardGameLogic>.Instance.CurrentLoseCondition.NewMove();
                }
            }
            else
            {
                yield return null;
            }
        }

        protected virtual List<Match3BoardPiece> GetBoardPieceCandidates()
        {
            var boardPiecesToSpawnIn = new List<Match3BoardPiece>();
            Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.ApplyActionToAll(boardPiece =>
            {
                // Candidates are occupied pieces holding a Normal tile that is not being destroyed
                // and has exactly one health, so a single destroy removes it.
                if (!boardPiece.IsEmpty && boardPiece.Tile != null && boardPiece.Tile.Health == 1 && !boardPiece.Tile.IsDestroying
                    && boardPiece.Tile.TileType == TileType.Normal && !boardPiecesToSpawnIn.Contains(boardPiece))
                {
                    boardPiecesToSpawnIn.Add(boardPiece);
                }
            });

            return boardPiecesToSpawnIn;
        }

        /// <summary>
        /// Hook run first by the sequence; the base version only waits one frame.
        /// </summary>
        protected virtual IEnumerator BeforeFinalPartyActions()
        {
            yield return null;
        }

        /// <summary>
        /// Hook run by the skip sequence before the finished event is raised; the base version
        /// waits one frame.
        /// </summary>
        protected virtual IEnumerator SkipAction()
        {
            yield return null;
        }

        /// <summary>
        /// Returns TileType.Count if availableCombos is empty or null, for example after ClearAll.
        /// </summary>
        protected TileType GetRandomComboTile()
        {            
            if (availableCombos == null || availableCombos.Count == 0)
            {
                return TileType.Count;
            }
            // The integer Range excludes its upper bound, so the index stays within 0..Count-1.
            return availableCombos[UnityEngine.Random.Range(0, (availableCombos.Count))].TileType;
        }
        
        protected void AttachToBoardNewComboTile(Match3BoardPiece targetBoardPiece, FinalPartySpawnComboTraveller traveller)
        {
            // Decremented before any check, so arrivals that spawn nothing still let the main
            // sequence's wait complete.
            currentSpawners--;
            traveller.OnBoardpieceReached -= AttachToBoardNewComboTile;
            
            var spawnComboTileType = GetRandomComboTile();
            // No combo is placed when no types are available or when the target tile is already
            // being destroyed at arrival time.
            if (spawnComboTileType != TileType.Count && !targetBoardPiece.Tile.IsDestroying)
            {
                targetBoardPiece.Lock();
                // Health is forced to one so the destroy call removes the tile; the new combo is
                // spawned at the same coordinate in the destroy callback.
                targetBoardPiece.Tile.Health = 1;
                targetBoardPiece.Tile.Destroy(this, true, false, () =>
                {
                    var newCombo = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer
                        .SpawnSpecificTileAt(targetBoardPiece.BoardCoord, spawnComboTileType);
                    
                    newCombosAdded.Add(newCombo);
                    LaunchSpawnDOTween(newCombo.transform);
                });        
                
                targetBoardPiece.Unlock();
            }
        }

        /// <summary>
        /// Pops the tile in from zero scale to a slight overshoot over 0.25 seconds, then back to
        /// normal size over 0.125 seconds, 0.375 seconds in all.
        /// </summary>
        void LaunchSpawnDOTween(Transform tileTransform)
        {
            tileTransform.localScale = Vector3.zero;
            var sequence = DG.Tweening.DOTween.Sequence();
            Vector3 peakScale = new Vector3(1.2f, 1.1f, 1.1f);
            Vector3 defaultScale = new Vector3(1f, 1f, 1f);
            float peakDuration = 0.25f;
            float returnDuration = 0.125f;
            sequence.Append(tileTransform.DOScale(peakScale, peakDuration)).SetEase(DG.Tweening.Ease.InOutSine);
            sequence.Append(tileTransform.DOScale(defaultScale, returnDuration)).SetEase(DG.Tweening.Ease.InOutSine);
            sequence.Play();
        }

        /// <summary>
        /// Resets the run state; unhooking each pending traveller means travellers still in flight
        /// no longer change currentSpawners or spawn combos.
        /// </summary>
        protected virtual void ClearAll()
        {
            remainingMoves = 0;
            availableCombos = null;
            if (newCombosAdded != null)
            {
                newCombosAdded.Clear();
            }
            currentSpawners = 0;
            if (travellers != null)
            {
                foreach (var pendingTraveller in travellers)
                {
                    if (pendingTraveller != null)
                    {
                        pendingTraveller.OnBoardpieceReached -= AttachToBoardNewComboTile;
                    }
                }
                travellers.Clear();
            }
        }

        /// <summary>
        /// Removes the chosen piece from the list it was given; returns null when the list is
        /// empty.
        /// </summary>
        protected Match3BoardPiece GetRandomBoardPiece(List<Match3BoardPiece> boardPieces)
        {
            Match3BoardPiece ret = null;
            if (boardPieces.Count > 0)
            {
                var randomIndex = UnityEngine.Random.Range(0, boardPieces.Count);
                ret = boardPieces[randomIndex];
                boardPieces.Remove(ret);
            }

            return ret;
        }

        /// <summary>
        /// Mirrors the end of the normal sequence, so OnFinalPartyFinished is raised for skipped
        /// runs too.
        /// </summary>
        IEnumerator StartSkipSequence()
        {
            yield return StartCoroutine(SkipAction());            
            isRunning = false;

            if (null != OnFinalPartyFinished)
            {
                OnFinalPartyFinished();
            }            

            yield return null;
        }
    }
}
