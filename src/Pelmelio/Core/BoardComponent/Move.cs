/*
 * Drives a tile's falling on the match-3 board frame by frame. Update calls CheckMovement, which
 * picks straight down, then bottom-right, then bottom-left; MoveTile moves the tile logically on
 * the board first, and RaiseOnStartMove takes a StabilityChecker lock, sets the moving flags and
 * notifies listeners and the view. MoveToDestination then slides the transform toward the tile's
 * board piece, and on arrival calls CheckMovement again so falls chain without stopping. When no
 * further fall is found the speed is zeroed, and the next Update lets TileStoppedMoving bounce the
 * view and call RaiseOnFinishMove, which snaps the position, fires events and releases the lock.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Controller;
using Pelmelio.Core.Data;
using Pelmelio.Core.Utils;
using UnityEngine;
using System.Collections;

namespace Pelmelio.Core.BoardComponent
{
    public class Move : BoardElementComponent
    {
        /// <summary>
        /// Raised from RaiseOnStartMove, only at the start of a movement run; chained falls inside
        /// one run do not raise it again.
        /// </summary>
        public System.Action<Move> OnMoveStarted;
        /// <summary>
        /// Raised from RaiseOnFinishMove, once for each run that raised OnMoveStarted.
        /// </summary>
        public System.Action<Move> OnMoveEnded;

        /// <summary>
        /// The owner cast to DefaultTile in Init; every fall check reads its BoardPiece and
        /// neighbours.
        /// </summary>
        public DefaultTile                      tile;
        /// <summary>
        /// When left unset, Init fills it from DataController's default, and its values are copied
        /// over the field defaults below.
        /// </summary>
        public MoveDefinition                   moveDefinition;
            
        //Current Variables
        protected bool                              isFalling = false;
        [NonSerialized]
        private float                               moveVel = 0;
        /// <summary>
        /// Sampled at FallCurveTime / accelerationFallTime; its value scales the speed between
        /// initialVel and maxVel.
        /// </summary>
        protected AnimationCurve                    fallCurve;
        /// <summary>
        /// Seconds of falling that map to curve time 1; for example, with 0.5 here, 0.25 s of
        /// falling samples the curve at 0.5.
        /// </summary>
        protected float                             accelerationFallTime;
        /// <summary>
        /// Accumulates deltaTime while moving and is reset only by RaiseOnFinishMove, so
        /// acceleration carries over through chained falls and restarts with each new run.
        /// </summary>
        private float                               fallCurveTime = 0;

        [NonSerialized]
        Vector3 moveDir;

        protected bool                              bounce;
        /// <summary>
        /// Set while ApplyTileBounceEffect runs, so a second bounce cannot start on top of it.
        /// </summary>
        protected bool                              isRunningBounceEffect = false;

        /// <summary>
        /// These two flags pair each RaiseOnStartMove with one RaiseOnFinishMove, so the
        /// StabilityChecker lock is increased and decreased the same number of times.
        /// </summary>
        protected bool                              raisedOnStartMovement = false;
        protected bool                              raisedOnFinishMovement = false;
        /// <summary>
        /// True while this component holds a StabilityChecker lock; RemoveComponent reads it to
        /// release a lock taken mid-fall.
        /// </summary>
        protected bool                              unstableEnabled = false;
        public bool                                 isMoving = false;

        // needed for ghost tiles
        public bool FluidMove = false;

        protected bool                              moveSideRequested;
        public float deltaMoveTime;

        protected int NumColumns;
        protected int NumRows;

        private Dictionary<DefaultTile, int> batches;

        protected float maxVel = 13f;
        protected float initialVel = 1f; // velocidad minima que tiene una ficha cuando comienza a caer
        [NonSerialized, HideInInspector]
        public Vector3 fallDestination = Vector3.zero;
        protected float fallBounceStiffness = 0.2f;
        protected float fallBouncePower = 0.075f;

        /// <summary>
        /// When false, Update and MoveByController.ExecuteMove return at once, so the tile neither
        /// checks for falls nor moves.
        /// </summary>
        public bool Actived = true;

        private int lastBatch = 1;

        public bool IsSideMoving { get; set; }

        /// <summary>
        /// While falling the tile is kept out of matching: the setter clears tile.activeForMatch
        /// and sets it back when falling ends.
        /// </summary>
        public bool IsFalling
        {
            get { return isFalling; }
            set
            {
                isFalling = value;
                tile.activeForMatch = !value;
            }
        }

        public bool IsDiagonalFalling { get; set; }

        /// <summary>
        /// The tile's moving-changed event is raised only when the value actually changes, so
        /// repeated assignments of the same value stay silent.
        /// </summary>
        public bool IsMoving
        {
            get { return isMoving; }
            set
            {
                if (isMoving != value)
                {
                    isMoving = value;
                    tile.RaiseEventTileMovingChanged();
                }
            }
        }

        public Vector3 MoveDir
        {
            get { return moveDir; }
            set { moveDir = value; }
        }

        public float MoveVel
        {
            get { return moveVel; }
            set { moveVel = value; }
        }

        protected float FallCurveTime
        {
            get { return fallCurveTime; }
            set { fallCurveTime = value; }
        }

        public bool CanFallAnyDirection
        {
            get { return CanFall() || CanLeftFall() || CanRightFall(); }
        }

        /// <summary>
        /// Runs the setup only once unless forceInit is passed. element must be a
        /// Match3BoardElement, since its view is read right away.
        /// </summary>
        public override void Init(object element = null, bool forceInit = false)
        {
            deltaMoveTime = Time.time;
            if (!initialized || forceInit)
            {
                owner = element;
                ownerView = ((Match3BoardElement)element).view;
                IsMoving = false;

                tile = element as DefaultTile;

                // The board size is read once here; CanRightFall compares the tile's column
                // against NumColumns.
                NumColumns = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumColumns;
                NumRows = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.NumRows;
                
                initialized = true;

                if (moveDefinition == null)
                {
                    moveDefinition = DataController.GetDefaultMoveDefinition();
                }

                // If no definition could be found, the error is logged and the field defaults stay
                // in use; initialized is already true, so later calls without forceInit will not
                // retry.
                if (moveDefinition == null)
                {
                    Debug.LogError("[Move] Move Component wrong configuration. Empty move definition");
                    return;
                }

                maxVel                = moveDefinition.maxVel;
                initialVel            = moveDefinition.initialVel;
                fallCurve             = moveDefinition.fallCurve;
                accelerationFallTime  = moveDefinition.accelerationFallTime;
                bounce                = moveDefinition.bounce;
                fallBounceStiffness   = moveDefinition.fallBounceStiffness;
                fallBouncePower       = moveDefinition.fallBouncePower;
                moveSideRequested     = moveDefinition.moveSideRequested;
            }
        }

        public virtual void EnableMove(bool enable)
        {
            Actived = enable;
        }

        /// <summary>
        /// Has an effect only when no run is in progress. During a chained fall
        /// raisedOnStartMovement is still true, so MoveTile's call here changes nothing and no
        /// second lock is taken.
        /// </summary>
        public virtual void RaiseOnStartMove(Match3BoardPiece destPiece, bool isFallMovement, bool isSideMovement, bool isDiagonalMovement = false)
        {
            if (!raisedOnStartMovement)
            {
                unstableEnabled = true;
                deltaMoveTime = Time.time;

                // Holds the StabilityChecker lock while this tile moves; it is released in
                // RaiseOnFinishMove, or in RemoveComponent if the component goes away first.
                Singleton<StabilityChecker>.Instance.IncreaseLock(tile);
                fallDestination = destPiece.LocalPosition;

                IsFalling = true;
                IsMoving  = true;

                MoveDir = CalculateMoveDir(destPiece.LocalPosition);
                        
                raisedOnStartMovement = true;
                raisedOnFinishMovement = false;

                if (OnMoveStarted != null)
                    OnMoveStarted(this);

                if (ownerView != null)
                    ownerView.StartMove();
            }
        }

        /// <summary>
        /// Has an effect only once after a start. It clears the flags and speed, and snaps the tile
        /// to its board piece so any leftover overshoot is removed before listeners run.
        /// </summary>
        public virtual void RaiseOnFinishMove()
        {
            if (!raisedOnFinishMovement)
            {
                IsMoving  = false;
                IsFalling = false;
                raisedOnStartMovement = false;
                raisedOnFinishMovement = true;

                MoveVel = 0;
                FallCurveTime = 0;

                tile.LocalPosition = tile.BoardPiece.LocalPosition;
                
                if (OnMoveEnded != null) OnMoveEnded(this);
                tile.RaiseEventTileMovingStopped();

                if (ownerView != null)
                    ownerView.EndMove();

                // The lock is released last, after the events and the view's EndMove have run.
                Singleton<StabilityChecker>.Instance.DecreaseLock(tile);
                unstableEnabled = false;
                deltaMoveTime += Time.time;
            }
        }

        /// <summary>
        /// Releases a lock still held from an unfinished run before destroying the component. This
        /// is skipped when the StabilityChecker singleton is no longer valid.
        /// </summary>
        public override void RemoveComponent()
        {
            if (unstableEnabled && Singleton<StabilityChecker>.IsInstanceValid)
            {
                Singleton<StabilityChecker>.Instance.DecreaseLock(tile);
            }

            Destroy(this);
        }

        /// <summary>
        /// Per-frame step. An idle tile first looks for a fall; a moving tile advances until it
        /// arrives. On arrival a falling tile goes through TileStoppedMoving, and all direction
        /// flags are cleared.
        /// </summary>
        protected virtual void Update()
        {
            if (Singleton<Match3BoardGameLogic>.Instance.isPaused || !Actived)
                return;

            if (tile != null
                && tile.BoardPiece != null
                && Actived)
            {
                if (!IsMoving)
                {
                    CheckMovement();
                }
                        
                // CheckMovement above may have just started a movement, so a tile can begin
                // advancing in the same frame it was found able to fall.
                if (IsMoving && !HasArriveDestination())
                {
                    MoveToDestination();
                }
                else
                {
                    // TileStoppedMoving raises the finish only if MoveVel is 0 or less; the flags
                    // are cleared below either way.
                    if (IsFalling || IsDiagonalFalling)
                    {
                        TileStoppedMoving();
                    }
                    IsMoving = false;
                    IsFalling = false;
                    IsDiagonalFalling = false;
                    IsSideMoving = false;
                }
            }
        }

        /// <summary>
        /// Advances the transform one frame toward fallDestination. While a tile below in the same
        /// column is still moving faster than initialVel, its speed is copied so stacked tiles fall
        /// together; otherwise the speed comes from the fall curve.
        /// </summary>
        protected virtual void MoveToDestination()
        {          
            MoveDir = CalculateMoveDir(fallDestination);

            var nextVel = initialVel;

            var bottomTileInMovement = GetBottomTileInMovement();

            if (bottomTileInMovement != null && bottomTileInMovement.movement)
            {
                nextVel = bottomTileInMovement.movement.MoveVel;
            }

            FallCurveTime += Time.deltaTime;

            // With FluidMove set the speed is never copied from the tile below, so the tile always
            // follows its own curve.
            if (nextVel > initialVel && !FluidMove)
            {
                MoveVel = nextVel;
            }
            else
            {
                // Example: with initialVel 1, maxVel 13 and a curve value of 0.5, the speed is 1 +
                // 0.5 * 12 = 7.
                MoveVel = initialVel + fallCurve.Evaluate(FallCurveTime / accelerationFallTime) * (maxVel - initialVel);
            }

            var curValue = fallCurve.Evaluate(FallCurveTime / accelerationFallTime);

            Vector3 nextMove = transform.localPosition + (MoveDir * MoveVel * Time.deltaTime);
            // Within 0.1 of the target the step snaps exactly onto it, so a large step at high
            // speed does not leave the tile just short of the target.
            if (Vector3.Distance(transform.localPosition, fallDestination) <= 0.1f)
                nextMove = fallDestination;

            transform.localPosition = nextMove;

            // On arrival CheckMovement runs at once, so a further fall starts in this same frame;
            // if there is none it sets MoveVel to 0, and the next Update finishes the run.
            if (HasArriveDestination())
            {
                CheckMovement();
                tile.IsJustSpawned = false;
            }
        }

        /// <summary>
        /// Step used by MoveByController. It always targets the tile's current board piece and
        /// starts from a speed of 0 when no tile below is moving, so the curve sets the speed
        /// unless a moving tile below gives a positive one.
        /// </summary>
        protected virtual void MoveToDestination2()
        {
            Vector3 dest = tile.BoardPiece.LocalPosition;
            dest.z = tile.LocalPosition.z;

            moveDir = (dest - tile.LocalPosition).normalized;

            var bottomTileInMovement = GetBottomTileInMovement();
            var nextVel = 0f;

            if (bottomTileInMovement != null && bottomTileInMovement.movement)
            {
                nextVel = bottomTileInMovement.movement.MoveVel;
            }

            if (nextVel < moveVel && !IsSideMoving)
            {
                moveVel = nextVel;
            }

            fallCurveTime += Time.deltaTime;

            if (nextVel > 0 && !FluidMove)
            {
                moveVel = nextVel;
            }
            else
            {
                moveVel = initialVel + fallCurve.Evaluate(fallCurveTime / accelerationFallTime) * (maxVel - initialVel);
            }

            transform.Translate(moveDir * moveVel * Time.deltaTime);

            if (HasArriveDestination())
            {
                CheckMovement();

                // MoveVel is 0 here when CheckMovement found no further fall, so the tile is
                // snapped to its piece and the curve time restarts.
                if (moveVel == 0)
                {
                    tile.LocalPosition = tile.BoardPiece.LocalPosition;
                    fallCurveTime = 0;
                }
            }
        }

        /// <summary>
        /// Finds the tile whose speed this tile should follow. For a diagonal fall, a moving tile
        /// at bottom-right is preferred, then one at bottom-left; otherwise the tile straight below
        /// is returned whether or not it moves.
        /// </summary>
        private DefaultTile GetBottomTileInMovement()
        {
            DefaultTile tileInMove = null;
            Match3BoardPiece bottomSlot = tile.BoardPiece.Bottom;

            if (IsDiagonalFalling)
            {
                //bottom right logic
                if (tile.BoardPiece.BottomRight != null
                    && tile.BoardPiece.BottomRight.Tile != null
                    && tile.BoardPiece.BottomRight.Tile.movement != null
                    && tile.BoardPiece.BottomRight.Tile.movement.IsMoving)
                {
                    bottomSlot = tile.BoardPiece.BottomRight;
                }
                //bottom left logic
                else if (tile.BoardPiece.BottomLeft != null
                         && tile.BoardPiece.BottomLeft.Tile != null
                         && tile.BoardPiece.BottomLeft.Tile.movement != null
                         && tile.BoardPiece.BottomLeft.Tile.movement.IsMoving)
                {
                    bottomSlot = tile.BoardPiece.BottomLeft;
                }

                if (bottomSlot != null)
                {
                    tileInMove = bottomSlot.Tile;
                }
            }
            else
            {
                int row = tile.BoardPiece.BoardPosition.row;
                int col = tile.BoardPiece.BoardPosition.col;

                // Rows grow downward, so this scans from the row just below down to the board's
                // bottom row and returns the nearest moving tile in the column.
                for (int i = row + 1; i <= tile.Board.BottomRow; i++)
                {
                    Match3BoardPiece curPiece = tile.Board[i, col];
                    if (curPiece != null
                        && curPiece.Tile != null
                        && curPiece.Tile.movement != null
                        && curPiece.Tile.movement.IsMoving)
                    {
                        tileInMove = curPiece.Tile;
                        break;
                    }
                }
            }

            return tileInMove;
        }

        private bool HasTileBottomInMovement()
        {
            return GetBottomTileInMovement() != null;
        }

        /// <summary>
        /// Flattens the target to the tile's own z so the direction lies in the board plane.
        /// Example: from (2,3,-1) toward (2,1,0) gives (0,-2,0), normalized to (0,-1,0).
        /// </summary>
        private Vector3 CalculateMoveDir(Vector3 destination)
        {
            Vector3 destino = destination;
            destino.z = tile.LocalPosition.z;
            return (destino - tile.LocalPosition).normalized;
        }

        /// <summary>
        /// The order sets the priority: straight down first, then bottom-right, then bottom-left.
        /// Diagonal moves pass isDiagonalMovement so the bounce and speed lookup treat them as
        /// diagonal.
        /// </summary>
        protected virtual void CheckMovement()
        {
            if (CanFall())
            {
                Match3BoardPiece bottomSlot = GetBottomTarget();
                MoveTile(bottomSlot, true, false);
            }
            else if (CanRightFall())
            {
                Match3BoardPiece rightSlot = tile.BoardPiece.BottomRight;
                MoveTile(rightSlot, true, false,true);
            }
            else if (CanLeftFall())
            {
                Match3BoardPiece leftSlot = tile.BoardPiece.BottomLeft;
                MoveTile(leftSlot, true, false,true);
            }
            else
            {
                // Zeroing the speed is what lets TileStoppedMoving end the run on the next Update.
                MoveVel = 0;
            }
        }

        /// <summary>
        /// Returns the slot below the tile. With side moves disabled, the column below is also
        /// scanned for slots holding a tile and for slots that have no tile, are not IsEmpty and
        /// allow falling; if neither kind is found, the column is searched from the bottom row
        /// upward for the lowest slot of the second kind.
        /// </summary>
        protected virtual Match3BoardPiece GetBottomTarget()
        {
            //The next falling target
            Match3BoardPiece destPiece = tile.BoardPiece.Bottom;

            if (Singleton<Match3BoardGameLogic>.Instance.BoardPieceSideMovesEnabled)
            {
                destPiece = tile.BoardPiece.Bottom;
            }

            //Next falling position
            else
            {
                //Current Position
                int row = tile.BoardPiece.BoardPosition.row;
                int col = tile.BoardPiece.BoardPosition.col;

                //Flags para saber si la pieza puede caer verticalmente
                bool hasTileBellow = false;
                bool hasTileSpawnerBellow = false;

                for (int i = row + 1; i <= tile.Board.BottomRow; i++)
                {
                    Match3BoardPiece curPiece = tile.Board[i, col];

                    if (curPiece != null)
                    {
                        if (curPiece.Tile != null)
                        {
                            hasTileBellow = true;
                        }

                        if (curPiece.Tile == null 
                            && !curPiece.IsEmpty
                            && curPiece.AllowTileFalling)
                        {
                            hasTileSpawnerBellow = true;
                        }
                    }
                }

                // The upward search stops at the first slot that blocks falling or holds a tile;
                // if none of the second kind is met first, destPiece stays the slot directly
                // below.
                if (!hasTileBellow && !hasTileSpawnerBellow)
                {
                    for (int i = tile.Board.BottomRow; i >= row; i--)
                    {
                        Match3BoardPiece curPiece = tile.Board[i, col];
                        bool isTileSpawner = curPiece != null
                                             && curPiece.Tile == null
                                             && !curPiece.IsEmpty
                                             && curPiece.AllowTileFalling;
                        if (isTileSpawner)
                        {
                            destPiece = curPiece;
                            break;
                        }
                        else if (curPiece != null
                            && (!curPiece.AllowTileFalling || curPiece.Tile != null))
                        {
                            break;
                        }
                    }
                }
            }

            return destPiece;
        }

        /// <summary>
        /// Does nothing when the tile has no board piece.
        /// </summary>
        public virtual void MoveTile(Match3BoardPiece destPiece, bool isFallMovement, bool isSideMovement, bool isDiagonalMovement = false)
        {
            if (tile.BoardPiece == null)
            {
                return;
            }

            // Changes the location only on the logic but don't change visual position
            tile.BoardPiece.MoveTileTo(destPiece);

            // MoveTileTo has just updated the logical board, so other tiles' checks see the target
            // slot as taken in the same frame. If that left the tile without a piece, nothing more
            // is done.
            if (tile.BoardPiece == null)
            {
                return;
            }

            fallDestination = tile.BoardPiece.LocalPosition;
            MoveDir         = CalculateMoveDir(fallDestination);
            IsMoving        = true;
            IsSideMoving    = isSideMovement;
            IsFalling = isFallMovement;
            IsDiagonalFalling = isDiagonalMovement;

            // Called after the flags are set; in a chained fall it changes nothing, as noted on
            // RaiseOnStartMove.
            RaiseOnStartMove(destPiece,isFallMovement,isSideMovement,isDiagonalMovement);
        }

        /// <summary>
        /// Detecta cuando la ficha ha llegado a su posicion a través de los vectores y la dirección
        /// </summary>

        protected virtual bool HasArriveDestination()
        {
            // Also refreshes fallDestination from the current board piece, so the target follows
            // any logical move made since the run started.
            fallDestination = tile.BoardPiece.LocalPosition;
            Vector3 fallVect = fallDestination - tile.LocalPosition;
            // Arrival also counts an overshoot: moving down with MoveDir (0,-1,0), a tile 0.05
            // above the target gives a dot of 0.05 and keeps moving, while one 0.02 below gives
            // -0.02 and has arrived.
            bool arrive = tile.LocalPosition == fallDestination || Vector3.Dot(fallVect, MoveDir) <= 0;
            return arrive;
        }

        /// <summary>
        /// A straight fall needs a movable tile, an empty slot below that allows falling, neither
        /// slot locked, and the tile not switching.
        /// </summary>
        protected virtual bool CanFall()
        {
            //Entrar en el if de la lógica de movido de un tile
            var canFall = tile.BoardPiece != null
                          && tile.BoardPiece.Tile != null
                          && tile.BoardPiece.Tile.MoveEnabled
                          && tile.BoardPiece.Bottom != null
                          && tile.BoardPiece.Bottom.Tile == null
                          && tile.BoardPiece.Bottom.AllowTileFalling
                          && !tile.BoardPiece.IsLocked
                          && !tile.BoardPiece.Bottom.IsLocked
                          && !tile.IsTileSwitching;

            return canFall;
        }

        /// <summary>
        /// A bounce is only started when the speed is already 0, meaning CheckMovement found no
        /// further fall, and only if the move definition enables it and no bounce is running.
        /// </summary>
        protected virtual void TileStoppedMoving()
        {
            if (bounce && !isRunningBounceEffect)
            {
                if (IsFalling)
                {
                    if (MoveVel <= 0)
                    {
                        StartCoroutine(ApplyTileBounceEffect(fallBounceStiffness, fallBouncePower));
                    }
                }
                else if (IsDiagonalFalling)
                {
                    if (MoveVel <= 0)
                    {
                        StartCoroutine(ApplyTileBounceEffect(fallBounceStiffness, fallBouncePower));
                    }
                }
            }

            if (MoveVel <=0)
            {
                RaiseOnFinishMove();
            }
        }

        /// <summary>
        /// A diagonal fall to the bottom-right needs an open, unlocked slot that is not IsEmpty and
        /// is not a spawner. It also needs no tile able to drop into that slot from above, and the
        /// tile straight below must not be moving or falling.
        /// </summary>
        protected virtual bool CanRightFall()
        {
            Match3BoardPiece slot = tile.BoardPiece.BottomRight;
            bool canFall = false;

            if (slot != null
                && tile.BoardPiece != null
                && !tile.BoardPiece.IsLocked)
            {
                // Keeps a tile in the last column from moving right, out of the board.
                if (tile.BoardPiece.BoardPosition.col < NumColumns - 1)
                {
                    var bottomSlotIsValid = !slot.IsEmpty
                                 && slot.AllowTileFalling
                                 && slot.Tile == null
                                 && !slot.IsTileSpawner
                                 && !slot.IsLocked;


                    // Vertical refill wins: if something above can drop into the slot, this tile
                    // stays put rather than sliding into it.
                    var anyTileCanFallInBottomPosition = AnyTileCanFallInPosition(slot.BoardPosition);
                    var bottomTileIsAlreadyMoving = tile.BoardPiece != null
                                                    && tile.BoardPiece.Bottom != null
                                                    && !tile.BoardPiece.Bottom.IsLocked
                                                    && tile.BoardPiece.Bottom.Tile != null
                                                    && (tile.BoardPiece.Bottom.Tile.IsMoving || (tile.BoardPiece.Bottom.Tile.movement != null
                                                        && tile.BoardPiece.Bottom.Tile.movement.IsFalling));

                    if (bottomSlotIsValid && !anyTileCanFallInBottomPosition && !bottomTileIsAlreadyMoving)
                    {
                        canFall = true;
                    }
                }
            }

            return canFall;
        }

        protected virtual bool CanLeftFall()
        {
            Match3BoardPiece slot = tile.BoardPiece.BottomLeft;
            bool canFall = false;

            if (slot != null
                && tile.BoardPiece != null
                && !tile.BoardPiece.IsLocked)
            {
                // Keeps a tile in column 0 from moving left, out of the board.
                if (tile.BoardPiece.BoardPosition.col > 0)
                {
                    var bottomSlotIsValid =!slot.IsEmpty
                                 && slot.AllowTileFalling
                                 && slot.Tile == null
                                 && !slot.IsTileSpawner
                                 && !slot.IsLocked;

                    var anyTileCanFallInBottomPosition = AnyTileCanFallInPosition(slot.BoardPosition);
                    var bottomTileIsAlreadyMoving = tile != null && tile.BoardPiece != null 
                                                                 && tile.BoardPiece.Bottom != null
                                                                 && !tile.BoardPiece.Bottom.IsLocked
                                                                 && tile.BoardPiece.Bottom.Tile != null 
                                                                 && (tile.BoardPiece.Bottom.Tile.IsMoving || (tile.BoardPiece.Bottom.Tile.movement != null 
                                                                    && tile.BoardPiece.Bottom.Tile.movement.IsFalling));

                    if (bottomSlotIsValid && !anyTileCanFallInBottomPosition && !bottomTileIsAlreadyMoving)
                    {
                        canFall = true;
                    }
                }
            }

            return canFall;
        }


        /// <summary>
        /// Returns if any slot over position has tiles in move or tiles that can fall.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        protected virtual bool HasTilesOrSpawnersAbove(BoardCoord position)
        {
            bool hasTilesAbove = false;

            int row = position.row;
            int col = position.col;

            // Scans upward from the slot's own row to row 0. It stops after the first slot that
            // blocks falling, so tiles hidden behind a blocker do not count; a missing piece does
            // not stop the scan.
            for (int i = row; i >= 0; i--)
            {
                Match3BoardPiece curPiece = tile.Board[i, col];
                bool tileNotEmpty = curPiece != null && curPiece.Tile != null;
                bool hasMoveEnabled = tileNotEmpty && curPiece.Tile.MoveEnabled;
                bool tileIsSpawner = curPiece != null && curPiece.IsTileSpawner;
                // needed for tiles in ethereal matches defined by the gem ball for instance
                bool tileIsDestroying = tileNotEmpty && curPiece.Tile.IsDestroying;

                // In effect this is true for a slot with a tile that can move or is being
                // destroyed, or for a spawner slot with no tile; the spawner-with-tile clauses are
                // already covered by the first one.
                if (curPiece != null
                    && ((tileNotEmpty
                         && hasMoveEnabled
                         || (!hasMoveEnabled && tileIsDestroying))
                        ||
                        (tileIsSpawner
                         && tileNotEmpty
                         && (hasMoveEnabled || (!hasMoveEnabled && tileIsDestroying))
                         )
                        ||
                        (tileIsSpawner
                         && tileNotEmpty
                         && hasMoveEnabled))
                    ||
                    (tileIsSpawner
                     && !tileNotEmpty))
                {
                    hasTilesAbove = true;
                }
                // A destroying tile that cannot move counts above but also ends the scan. Example:
                // slot at row 4, row 3 open, row 2 holding an immovable tile that is not being
                // destroyed: the scan stops there and returns false, even if row 1 has a movable
                // tile.
                if (IsOrContainsBlocker(curPiece))
                {
                    break;
                }
            }
            return hasTilesAbove;
        }

        /// <summary>
        /// Returns if any tile can fall in the current piece of the board.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private bool AnyTileCanFallInPosition(BoardCoord position)
        {
            // Used by the diagonal checks to decide whether a slot will be filled from above
            // instead.
            bool tileMightFallInPosition = false;

            var hasTileInmediateAbove = HasTileInmediateAbove(position);
            var hasTilesOrSpawnersAbove = HasTilesOrSpawnersAbove(position);

            // Both checks run before this test; a movable or destroying tile directly above
            // decides the result on its own.
            if (hasTileInmediateAbove)
            {
                return true;
            }
            

            tileMightFallInPosition = hasTilesOrSpawnersAbove;
            
            return tileMightFallInPosition;
        }

        // is it or is holding a blocker?
        protected bool IsOrContainsBlocker(Match3BoardPiece piece)
        {
            // A slot blocks when it disallows falling or holds a tile that cannot move; a null
            // piece never blocks.
            bool hasBlocker = false;

            bool isValidPiece = (piece != null);
            bool hasTile = isValidPiece && piece.Tile != null;
            bool isBlockingPiece = isValidPiece && !piece.AllowTileFalling;
            bool hasLockedTile = hasTile && !piece.Tile.MoveEnabled;
            bool hasLockedTileNotFalling = hasTile && piece.Tile.IsDestroying;

            if (isBlockingPiece
                || hasLockedTile
                || (hasLockedTile && !hasLockedTileNotFalling)
                )
            {
                hasBlocker = true;
            }

            return hasBlocker;
        }

        protected bool HasTileInmediateAbove(BoardCoord position)
        {
            bool hasTileAbove = false;

            // Looks only one row up in the same column; a tile there counts if it can move or is
            // being destroyed.
            int row = position.row-1;
            int col = position.col;

            Match3BoardPiece curPos = tile.Board[row, col];

            hasTileAbove = curPos != null
                     && curPos.Tile != null
                     && (curPos.Tile.MoveEnabled ||
                         (!curPos.Tile.MoveEnabled && curPos.Tile.IsDestroying));

            return hasTileAbove;
        }

        /// <summary>
        /// Moves the tile's view up by bouncePower over bounceStiffness seconds, waits
        /// bounceStiffness * firstBounceBackFactor seconds (0.2 * 0.4 = 0.08 s, for example), then
        /// tweens it back with a bounce ease.
        /// </summary>
        public virtual IEnumerator ApplyTileBounceEffect(float bounceStiffness, float bouncePower, float firstBounceBackFactor = 0.4f)
        {
            if (isRunningBounceEffect)
                yield break;

            isRunningBounceEffect = true;

            // With no view the flag is cleared and the coroutine ends after one frame without any
            // tween.
            if (tile.view == null)
            {
                isRunningBounceEffect = false;
                yield return null;
            }

            if (tile.view != null)
            {
                var childStartPositionPosition = tile.view.transform.localPosition;
                var target = new Vector3(0, 1, 0);

                tile.view.transform.DOLocalMove(Vector3.up * bouncePower, bounceStiffness).SetEase(Ease.OutExpo);
                yield return new WaitForSeconds(bounceStiffness * firstBounceBackFactor);
                // The flag is cleared only when the return tween completes, so another bounce
                // cannot start before the view is back at its start position.
                tile.view.transform.DOLocalMove(childStartPositionPosition, bounceStiffness).SetEase(Ease.OutBounce).OnComplete(() => { isRunningBounceEffect = false; });
            }
        }
        
        public bool CanMoveSide()
        {
            bool moveSide = false;
            
            
            return moveSide;
        }
    }

}
