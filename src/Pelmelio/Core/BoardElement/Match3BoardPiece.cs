/*
 * Represents one cell of a match-3 board. It holds the cell's tile, its eight neighbour links and
 * flags that control falling, destroying and spawning. Neighbours are found by adding
 * per-direction row/column offsets to BoardPosition and indexing the board. The downward link
 * skips over empty cells that let tiles fall, so falling tiles can pass through gaps. Tile
 * changes, hits, destroys and nearby matches are published through static and per-instance events.
 * Spawner status is mirrored into the game logic singleton's tileSpawners list. Match
 * notifications arrive through MatchRuleBase.OnMatchRuleRaised while the piece is enabled.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Pelmelio.Core.Data;
using Pelmelio.Core.Finder;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelmelio.Core.BoardElement
{
	public class Match3BoardPiece : Match3BoardElement
	{
		public BoardPieceType boardPieceType;

		protected BorderSet borderSet;

		[SerializeField]
		protected DefaultTile tile;

		[SerializeField]
		private bool isEmpty;

		private Match3BoardRenderer boardRenderer;

		private bool isOrphan;

		private bool isTemporaryOrphan;

		[HideInInspector]
		[SerializeField]
		private bool isTileSpawner;

		/// <summary>
		/// Found, added or removed in InitComponent so that it agrees with isTileSpawner, and then
		/// enabled or disabled by Lock and Unlock.
		/// </summary>
		private TileSpawnerBehaviour tileSpawner;

		// neighbors are ordered CLOCKWISE
		public Match3BoardPiece[] links;

		public bool IsFloor;

		/// <summary>
		/// When true, assigning Tile still stores the tile and sets its back-references, but
		/// OnTileChanged is not raised.
		/// </summary>
		public bool AvoidRaiseTileChangedEvent;

		[HideInInspector]
		public bool updateGizmoColor;

		[SerializeField]
		protected Match3ElementBorder[] border = new Match3ElementBorder[4];

		[SerializeField]
		protected bool hasBorder = true;

		[HideInInspector]
		[SerializeField]
		public TileSpawnRule initialTileSpawnRule = new TileSpawnRule();

		[SerializeField]
		private bool allowTileFalling = true;

		[SerializeField]
		private bool allowTileDestroy = true;

		public TileMoveDirection GravityDirection = TileMoveDirection.Bottom;

		public bool autoDetermineLinks = true;

		private Color gizmoColor = Color.black;

		/// <summary>
		/// Set when a group colour had to be invented instead of looked up. While it is set, the
		/// current gizmoColor is written back into the shared group colour dictionary.
		/// </summary>
		private bool addToGizmosColor;
		public bool showGizmo = true;

		// events
		public static event Action<Match3BoardPiece, DefaultTile> OnTileDestroyed;

		/// <summary>
		/// Per-instance counterpart of OnTileDestroyed, raised straight after the static event by
		/// RaiseEventTileDestroyed.
		/// </summary>
		public event Action<DefaultTile> OnTileDestroyedNonStatic;
		
		public static event Action<Match3BoardPiece, DefaultTile> OnTileDestroyCancelled;
		
		public static event Action<Match3BoardPiece, DefaultTile> OnTileDetached;

		public static event Action<Match3BoardPiece, DefaultTile> OnTileHitted;

		public static event Action<Match3BoardPiece, DefaultTile> OnTileHitCancelled;

		/// <summary>
		/// Suppressed while AvoidRaiseTileChangedEvent is true.
		/// </summary>
		public event Action<Match3BoardPiece, DefaultTile> OnTileChanged;

		public static event Action<Match3BoardPiece, MatchRuleBase, List<DefaultTile>> OnNearbyMatchDetected;

		/// <summary>
		/// Indices into links, going clockwise from Top; Count (8) is the required length of the
		/// links array.
		/// </summary>
		public enum LinkType
		{
			Top = 0,
			TopRight = 1,
			Right = 2,
			BottomRight = 3,
			Bottom = 4,
			BottomLeft = 5,
			Left = 6,
			TopLeft = 7,
			Count = 8
		};

		/// <summary>
		/// Entries are (row, col) and are ordered like LinkType, and rows grow downward. For
		/// example, Bottom from (3,2) gives (4,2) and TopLeft gives (2,1).
		/// </summary>
		public static BoardCoord[] linkOffsets = new BoardCoord[]
		{
			new BoardCoord(-1, 0),	// top
			new BoardCoord(-1, 1),	// top right
			new BoardCoord( 0, 1),	// right
			new BoardCoord( 1, 1),	// bottom right
			new BoardCoord( 1, 0),  // bottom
			new BoardCoord( 1,-1),	// bottom left
			new BoardCoord( 0,-1),	// left
			new BoardCoord(-1,-1)	// top left
		};

		/// <summary>
		/// The getter returns null when links is null or empty, but the setter has no such guard
		/// and relies on InitComponent having allocated the array.
		/// </summary>
		public Match3BoardPiece Top
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.Top];
			}
			set
			{
				links[(int)LinkType.Top] = value;
			}
		}

		public Match3BoardPiece TopRight
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.TopRight];
			}
			set
			{
				links[(int)LinkType.TopRight] = value;
			}
		}

		public Match3BoardPiece Right
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.Right];
			}
			set
			{
				links[(int)LinkType.Right] = value;
			}
		}

		public Match3BoardPiece BottomRight
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.BottomRight];
			}
			set
			{
				links[(int)LinkType.BottomRight] = value;
			}
		}

		public Match3BoardPiece Bottom
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.Bottom];
			}
			set
			{
				links[(int)LinkType.Bottom] = value;
			}
		}

		public Match3BoardPiece BottomLeft
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.BottomLeft];
			}
			set
			{
				links[(int)LinkType.BottomLeft] = value;
			}
		}

		public Match3BoardPiece Left
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.Left];
			}
			set
			{
				links[(int)LinkType.Left] = value;
			}
		}

		public Match3BoardPiece TopLeft
		{
			get
			{
				return links == null || links.Length == 0 ? null : links[(int)LinkType.TopLeft];
			}
			set
			{
				links[(int)LinkType.TopLeft] = value;
			}
		}

		/// <summary>
		/// Raw access to the backing field: it skips SetTile's back-references and the tile-changed
		/// event.
		/// </summary>
		public DefaultTile TileRef
		{ 
			get
			{ 
				return tile;
			}

			set
			{ 
				tile = value;
			}
		}
    
		// Property to access to the internal tile
		public virtual DefaultTile Tile
		{
			get
			{
				return tile;
			}

			// SetTile runs first so that listeners of the event already see tile.BoardPiece
			// pointing at this piece.
			set
			{
				SetTile(value);
				RaiseTileChangedEvent(tile);
			}
		}

		[JsonIgnore]
		public Vector3 LocalPosition
		{
			get
			{
				return transform.localPosition;
			}
			
			set
			{
				// The tile is moved along with the piece, so it stays aligned without a separate
				// ResetTilePosition call.
				transform.localPosition = value;

				if (Tile != null)
				{
					Tile.LocalPosition = value;
				}
			}
		}
    
		public Match3BoardRenderer BoardRenderer
		{
			get
			{
				return boardRenderer;
			} 
			
			set
			{
				boardRenderer = value;
			}
		}
		
		public bool IsOrphan
		{
			get
			{
				return isOrphan;
			}
			
			set
			{
				isOrphan = value;
			}
		}
		
		public bool IsTemporaryOrphan
		{
			get
			{
				return isTemporaryOrphan;
			}
			
			set
			{
				isTemporaryOrphan = value;
			}
		}
		
		public bool AllowTileFalling
		{
			get
			{
				return allowTileFalling;
			}
			set
			{
				allowTileFalling = value;
			}
		}
		
		public bool AllowTileDestroy
		{
			get
			{
				return allowTileDestroy;
			}
			set
			{
				allowTileDestroy = value;
			}
		}

		public virtual bool IsEmpty
		{
			get
			{
				return isEmpty;
			}
			set
			{
				isEmpty = value;
				
				if (isEmpty)
				{
					// Goes through the IsTileSpawner setter, so an empty piece is also removed
					// from the game logic's spawner list.
					IsTileSpawner = false;
				}
			}
		}

		public bool HasBorder
		{
			get
			{
				return hasBorder;
			} 
			set
			{
				hasBorder = value;
			}
		}

		public BorderSet BorderSet
		{
			get
			{
				return borderSet;
			}
			set
			{
				borderSet = value;
			}
		}

		/// <summary>
		/// Keeps Match3BoardGameLogic.tileSpawners in step with the flag. The IndexOf check
		/// prevents duplicate entries and removals of absent entries. Without the singleton, only
		/// the flag changes.
		/// </summary>
		public bool IsTileSpawner
		{
			get
			{
				return isTileSpawner;
			}
			set
			{
				isTileSpawner = value;
				
				if (Singleton<Match3BoardGameLogic>.Instance != null)
				{
					int index = Singleton<Match3BoardGameLogic>.Instance.tileSpawners.IndexOf(this);
					if (isTileSpawner && index < 0)
					{
						Singleton<Match3BoardGameLogic>.Instance.tileSpawners.Add(this);
					}
					else if (!isTileSpawner && index >= 0)
					{
						Singleton<Match3BoardGameLogic>.Instance.tileSpawners.RemoveAt(index);
					}
				}
			}
		}

		public virtual bool CanBeLink
		{
			get
			{
				// Virtual so that piece types can narrow which cells UpdateLinks and GetLinkPiece
				// accept as neighbours.
				return !IsEmpty;
			}
		}

		public string FormattedName
		{
			get
			{
				// Row and column are parsed back out of the GameObject name, and the name is then
				// rebuilt with that prefix.
				var coordBoard = BoardCoord.ParseCoordFromString(gameObject.name);
				return GetFormattedName(coordBoard.row, coordBoard.col);
			}
		}

		/// <summary>
		/// Strips a "[row,col] " prefix, so "[2,5] Floor" becomes "Floor"; a name without the
		/// prefix is returned unchanged.
		/// </summary>
		public string UnformattedName
		{
			get
			{
				string objName = gameObject.name;
				string result = string.Empty;
				if (BoardCoord.IsFormattedName(objName))
				{
					var coordBoard = BoardCoord.ParseCoordFromString(gameObject.name);
					string indexFormat = string.Format("[{0},{1}] ", coordBoard.row, coordBoard.col);
					result =  name.Replace(indexFormat, string.Empty);
				}
				else
				{
					result = objName;
				}

				return result;
			}
		}

		public BoardCoord BoardCoord
		{
			get
			{
				// Parsed from the GameObject name on every read, independently of the
				// BoardPosition value assigned in code.
				return BoardCoord.ParseCoordFromString(gameObject.name);
			}
		}

		public virtual void RaiseTileChangedEvent(DefaultTile newTile)
		{
			if (OnTileChanged != null && !AvoidRaiseTileChangedEvent)
				OnTileChanged(this, newTile);
		}

		/// <summary>
		/// The static event fires first, then the instance event.
		/// </summary>
		public virtual void RaiseEventTileDestroyed(DefaultTile destroyedTile)
		{
			if (OnTileDestroyed != null)
				OnTileDestroyed(this, destroyedTile);

			if (OnTileDestroyedNonStatic != null)
				OnTileDestroyedNonStatic(destroyedTile);
		}

		public virtual void RaiseEventTileHitted(DefaultTile hittedTile)
		{
			if (OnTileHitted != null)
				OnTileHitted(this, hittedTile);
		}

		public virtual void RaiseEventTileDetached(DefaultTile detachedTile)
		{
			if (OnTileDetached != null)
				OnTileDetached(this, detachedTile);
		}

		public virtual void RaiseEventTileDestroyCancelled(DefaultTile tile)
		{
			if (OnTileDestroyCancelled != null)
				OnTileDestroyCancelled(this, tile);
		}

		public virtual void RaiseEventTileHitCancelled(DefaultTile tile)
		{
			if (OnTileHitCancelled != null)
				OnTileHitCancelled(this, tile);
		}

		protected virtual void RaiseOnNearbyMatchDetected(MatchRuleBase rule, List<DefaultTile> tileList)
		{
			if (OnNearbyMatchDetected != null)
				OnNearbyMatchDetected(this, rule, tileList);
		}

		/// <summary>
		/// Is called every time a mach3 is detected. Checks if any of the detected tiles in the mach3 sits on a piece
		/// orthogonally adjacent to this one and, if so, handles it as a nearby match.
		/// </summary>
		/// <param name="tileList">A list containing all the detected tiles of the mach3.</param>
		protected virtual void HandleOnMatchRuleRaised(MatchRuleBase matchRule, List<DefaultTile> tileList)
		{ 
			if (tileList != null && tileList.Count > 0)
			{
				Match3BoardPiece[] links = this.links;
				if (links != null && links.Length > 0)
				{
					bool foundNearbyMatch = false;
					// The loop stops at the first hit, so NearbyMatchDetected runs at most once
					// per match.
					for (int i = 0, c = links.Length; i < c && !foundNearbyMatch; i++)
					{
						Match3BoardPiece link = links[i];
						if (link != null)
						{
							// Only orthogonal neighours count: a difference of (0,1) sums to 1,
							// while a diagonal (1,1) sums to 2. A Bottom link that skipped over
							// empty cells also sums to more than 1 and is ignored.
							BoardCoord coord = link.BoardPosition - BoardPosition;
							int absCol = Mathf.Abs(coord.col);
							int absRow = Mathf.Abs(coord.row);
							if (absCol + absRow == 1)
							{
								foundNearbyMatch = (link.Tile != null) && tileList.Contains(link.Tile);
							}
						}
					}

					if (foundNearbyMatch)
					{
						NearbyMatchDetected(matchRule, tileList);
					}
				};
			};
		}

		protected virtual void NearbyMatchDetected(MatchRuleBase matchRule, List<DefaultTile> tileList)
		{
			// The tile reacts first, then the static OnNearbyMatchDetected listeners are told.
			if (Tile != null)
				Tile.NearbyMatchDetected(matchRule, tileList);

			RaiseOnNearbyMatchDetected(matchRule, tileList);
		}

		/// <summary>
		/// Requires the game logic singleton and its CurrentBoardData to exist, because the piece
		/// parents itself under the board renderer's transform.
		/// </summary>
		public override void InitComponent(bool forceInit = false)
		{
			base.InitComponent(forceInit);

			// Re-assigning through the setter applies its side effect, which clears the spawner
			// flag on empty pieces, before that flag is used below.
			IsEmpty = isEmpty;

			if (links == null || links.Length < 8)
			{
				// Any missing or shorter array is replaced by an empty one with eight slots, so
				// all links must be found again afterwards.
				links = new Match3BoardPiece[(int)LinkType.Count];
			}

			cachedCollider = GetComponent<Collider>();

			// Re-assigning registers the piece in, or removes it from, the game logic's spawner
			// list.
			IsTileSpawner = isTileSpawner;

			// (-1,-1) lies outside every valid row and column until a real position is assigned.
			BoardPosition = new BoardCoord(-1, -1);
			
			BoardRenderer = Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer;
			transform.parent = BoardRenderer.cachedTransform;
			tileSpawner = GetComponent<TileSpawnerBehaviour>();
			// The isTileSpawner flag decides: a missing spawner component is added, and an
			// unexpected one is destroyed.
			if (tileSpawner == null && IsTileSpawner)
			{
				Debug.LogError("[Match3BoardPiece] " + "Board piece " + gameObject.name + " marked as tile spawner but hasn't tile spawner component. Added once");
				tileSpawner = gameObject.AddComponent<TileSpawnerBehaviour>();
			}
			else if (tileSpawner != null && !IsTileSpawner)
			{
				Debug.LogError("[Match3BoardPiece] " + "Board piece " + gameObject.name + " not marked as tile spawner but has tile spawner component. Removed. Check the prefab");
				GameObject.Destroy(tileSpawner);
				tileSpawner = null;
			}

			if (tileSpawner != null)
			{
				tileSpawner.InitComponent();
			}
		}

		public virtual void CalculateBorder()
		{
			// Nothing happens without a BorderManager or when hasBorder is false.
			if (Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer.BorderManager != null && hasBorder)
			{
				Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer.BorderManager.CalculateBorder(this);
			}
		}

		/// <summary>
		/// Does not raise OnTileChanged. Passing null clears only this side, and the previous
		/// tile's BoardPiece is left as it was.
		/// </summary>
		public void SetTile(DefaultTile _tile)
		{
			tile = _tile;
			if(tile != null)
			{
				tile.BoardPiece = this;
				tile.Board = Board;
			}
		}

		public bool IsCollinearWith(Match3BoardPiece other)
		{
			// True for the same row or the same column, which includes comparing the piece with
			// itself.
			return (BoardPosition.row == other.BoardPosition.row || BoardPosition.col == other.BoardPosition.col);
		}
		
		public void ResetTilePosition()
		{
			if (Tile != null)
			{
				Tile.transform.localPosition = LocalPosition;
			}
		}
		
		/// <summary>
		/// Orthogonal neighbours only: (2,3) against (2,4) gives (0,1), which is true; (3,4) gives
		/// (1,1), which is false; the piece itself gives (0,0), which is false.
		/// </summary>
		public bool IsAdjacentTo(Match3BoardPiece targetBoardPiece)
		{
			if (targetBoardPiece == null)
				return false;
			
			var boardCoord = BoardPosition - targetBoardPiece.BoardPosition;
			boardCoord.row = Mathf.Abs(boardCoord.row);
			boardCoord.col = Mathf.Abs(boardCoord.col);
			return (boardCoord.row == 0 && boardCoord.col == 1) || (boardCoord.row == 1 && boardCoord.col == 0);
		}

		/// <summary>
		/// Like IsAdjacentTo but also accepts diagonals, covering the eight surrounding cells and
		/// not the piece itself.
		/// </summary>
		public bool IsAreaAdjacentTo(Match3BoardPiece targetBoardPiece)
		{
			if (targetBoardPiece == null)
				return false;
			
			BoardCoord boardCoordDiff = BoardPosition - targetBoardPiece.BoardPosition;
			boardCoordDiff.row = Mathf.Abs(boardCoordDiff.row);
			boardCoordDiff.col = Mathf.Abs(boardCoordDiff.col);
			return (boardCoordDiff.row == 0 && boardCoordDiff.col == 1) || (boardCoordDiff.row == 1 && boardCoordDiff.col == 0) || (boardCoordDiff.row == 1 && boardCoordDiff.col == 1);
		}
		
		public void MoveTileTo(Match3BoardPiece dstBoardPiece)
		{
			// The destination is assigned first so that SetTile points the tile there, and then
			// this side is cleared. Both pieces raise OnTileChanged, and a piece without a tile
			// does nothing.
			if (Tile != null)
			{
				dstBoardPiece.Tile = Tile;
				Tile = null;
			}
		}
		
		public void RemoveTile(DefaultTile destroyedTile)
		{
			// Clears only when the tile still sits here, so a notification for a tile that has
			// already moved does not wipe out its newer replacement.
			if (destroyedTile == Tile)
			{
				Tile = null;
			}
		}

		public void ExecuteInitialSpawnRule()
		{
			// Pieces without rule entries get no initial tile.
			if (initialTileSpawnRule != null && initialTileSpawnRule.ruleEntries.Count > 0)
			{
				var spawnedTile = initialTileSpawnRule.SpawnNewTile(true, null, null);
				Singleton<Match3BoardGameLogic>.Instance.CurrentBoardData.BoardRenderer.AttachTileToBoardAt(this, spawnedTile, false, true, true, false);
			}
		}



		/// <summary>
		///  the BoardCoord conversion is to cache the values instead doing a property get each check.
		///  This way we greatly quicken the UpdateLinks function.
		/// </summary>
		/// <returns>The link piece.</returns>
		/// <param name="linkType">Link type.</param>
		protected Match3BoardPiece GetLinkPiece(LinkType linkType, bool applyFilter = false)
		{
			Match3BoardPiece targetPiece = null;
			
			BoardCoord currentCoord = BoardPosition;
			currentCoord.OffsetBy(linkOffsets[(int)linkType]);
			if(currentCoord.row >= Board.NumRows || currentCoord.col >= Board.NumColumns || currentCoord.row < 0 || currentCoord.col < 0)
			{
				return null;
			}
			
			targetPiece = Board[currentCoord];
			if (applyFilter)
			{
				return targetPiece.CanBeLink ? targetPiece : null;
			}
			
			return targetPiece;
		}

		/// <summary>
		/// Copies all this links to pointed target
		/// </summary>
		public void CopyLinksTo(Match3BoardPiece target)
		{
			for (int i = 0; i < (int)LinkType.Count; i++)
			{
				target.links[i] = links[i];
			}
		}

		public void UpdateLinks()
		{
			// A non-linkable piece keeps its links unless it is a hole, meaning empty and not
			// letting tiles fall. A hole cuts the vertical chain on both sides, so nothing falls
			// through it.
			if (!CanBeLink)
			{
				if (IsEmpty && !AllowTileFalling)
				{
					if (Top != null)
					{
						Top.Bottom = null;
					}
					
					if (Bottom != null)
					{
						Bottom.Top = null;
					}
					Top = null;
					Bottom = null;
				}
				
				return;
			}
			
			// Only empty slots are filled, so links that are already set survive repeated calls.
			if (Top == null)
			{
				Top = GetLinkPiece(LinkType.Top, true);
			}
			
			if (TopRight == null)
			{
				TopRight = GetLinkPiece(LinkType.TopRight, true);
			}
			
			if (Right == null)
			{
				Right = GetLinkPiece(LinkType.Right, true);
			}
			
			if (BottomRight == null)
			{
				BottomRight = GetLinkPiece(LinkType.BottomRight, true);
			}
			
			if (BottomLeft == null)
			{
				BottomLeft = GetLinkPiece(LinkType.BottomLeft, true);
			}
			
			if (Left == null)
			{
				Left = GetLinkPiece(LinkType.Left, true);
			}
			
			if (TopLeft == null)
			{
				TopLeft = GetLinkPiece(LinkType.TopLeft, true);
			}
			
			// Example: from (2,0) with (3,0) empty and letting tiles fall, and (4,0) an ordinary
			// piece, Bottom becomes (4,0). If (3,0) did not let tiles fall, Bottom would become
			// null.
			if (Bottom == null)
			{
				// main difference from other links
				// search for first non empty tile. this has to be done because
				// there might be holes in the way below. skip them until you get to a place
				// where tiles fall on and assign that place as bottom
				Bottom = GetLinkPiece(LinkType.Bottom, false);
				while (Bottom != null)
				{
					if (Bottom.IsEmpty)
					{
						// if we reach an emtpy field we have either a hole (stop searching and break)
						// or an empty field not regarded as a hole
						if (!Bottom.AllowTileFalling)
						{
							Bottom = null;
							break;
						}
					}
					else 
					{
						// check if board piece can be a link in another place
						if (Bottom.CanBeLink)
						{
							break;
						}
						else
						{
							// it can't be a link
							Bottom = null;
							break;
						}
					}
					
					Bottom = Bottom.GetLinkPiece(LinkType.Bottom, false);
				}
				
				if (Bottom != null)
				{
					// Creates the back-link so the falling chain goes both ways. It overwrites any
					// Top that the lower piece had found for itself.
					Bottom.Top = this;
				}
			}
		}
		
		/// <summary>
		/// The index is not checked: LinkType.Count, or a links array that has not been allocated,
		/// throws.
		/// </summary>
		public Match3BoardPiece GetLink(LinkType linkType)
		{
			return links[(int)linkType];
		}
		
		public void SetLink(LinkType linkType, Match3BoardPiece newLink)
		{
			links[(int)linkType] = newLink;
		}

		/// <summary>
		/// Uses backing fields for isEmpty and isTileSpawner, so the spawner list is not updated
		/// here. The links array is shared by reference, so link edits on either piece affect both.
		/// Children are destroyed and replaced by clones of the other piece's children placed at
		/// this piece's position.
		/// </summary>
		public virtual void InitWith(Match3BoardPiece other)
		{
			if (other != null)
			{
				allowTileFalling = other.AllowTileFalling;
				AllowTileDestroy = other.AllowTileDestroy;
				autoDetermineLinks = other.autoDetermineLinks;
				Board = other.Board;
				boardPieceType = other.boardPieceType;
				BoardPosition = other.BoardPosition;
				BoardRenderer = other.BoardRenderer;
				health = other.Health;
				viewPrefab = other.viewPrefab;
				initialTileSpawnRule = other.initialTileSpawnRule;
				isEmpty = other.IsEmpty;
				IsFloor = other.IsFloor;
				isOrphan = other.isOrphan;
				isTemporaryOrphan = other.IsTemporaryOrphan;
				isTileSpawner = other.IsTileSpawner;
				links = other.links;
				tile = other.Tile;
				TileRef = other.TileRef;

				// clone eventual childs
				for (int i = transform.childCount - 1; i >= 0; i--)
				{
					DestroyImmediate(transform.GetChild(i).gameObject);
				}

				for (int i = 0, c = other.transform.childCount; i < c; i++)
				{
					var refChildTransform = other.transform.GetChild(i);
					var newChildTransform = Instantiate(other.transform.GetChild(i));
					newChildTransform.parent = transform;
					newChildTransform.name = refChildTransform.name;
					
					newChildTransform.position = transform.position;
				}
			}
		}
		
		public string GetFormattedName(int row, int col)
		{
			return string.Format("[{0},{1}] {2}", row, col, UnformattedName);
		}

		public virtual bool AllowSpawnTile()
		{
			// Spawning is allowed on Default pieces, on pieces without a tile, or when the tile is
			// a Default type with health of 1 or less.
			return boardPieceType == BoardPieceType.Default || 
				Tile == null || (Tile != null && Tile.TileType == TileType.Default && Tile.Health <= 1);
		}

		/// <summary>
		/// Checked every frame: if another piece has claimed this tile, the stale reference is
		/// dropped, which raises OnTileChanged with null, and an error is logged.
		/// </summary>
		private void LateUpdate()
		{
			if (tile != null && tile.BoardPiece != this)
			{
				Tile = null;
				Debug.LogError("[Match3BoardPiece] " + "Tile boardpiece incoherence = " + this);
			}
		}

		protected virtual void OnDrawGizmos()
		{
		}
		
		/// <summary>
		/// The first rule entry's initialGroup selects a colour shared in
		/// BoardDataProvider.gizmoColorCubes. An existing colour is reused, and otherwise a random
		/// one is chosen and stored.
		/// </summary>
		private void CheckInitialGroup()
		{
			Dictionary<int, Color> gizmoColorCubes = BoardDataProvider.gizmoColorCubes;
			if (initialTileSpawnRule != null && initialTileSpawnRule.ruleEntries != null && initialTileSpawnRule.ruleEntries.Count > 0)
			{
				RuleEntry currentRuleEntry = initialTileSpawnRule.ruleEntries[0];
				if (currentRuleEntry.initialGroup != -1)
				{
					
					if (gizmoColorCubes.ContainsKey(currentRuleEntry.initialGroup))
					{
						gizmoColor = gizmoColorCubes[currentRuleEntry.initialGroup];
					}
					else
					{
						gizmoColor = GetGizmoColorRandom(currentRuleEntry);
						addToGizmosColor = true;
					}
				}
				
				if (addToGizmosColor)
				{
					if (gizmoColorCubes.ContainsKey(currentRuleEntry.initialGroup))
					{
						gizmoColorCubes[currentRuleEntry.initialGroup] = gizmoColor;
					}
					else
					{
						gizmoColorCubes.Add(currentRuleEntry.initialGroup, gizmoColor);
					}
				}
			}
		}
		
		public int GetCurrentGroup()
		{
			// -1 when there is no rule or no entry, which is the same value an entry uses when it
			// has no group.
			int group = -1;

			if (initialTileSpawnRule != null && initialTileSpawnRule.ruleEntries != null && initialTileSpawnRule.ruleEntries.Count > 0)
			{
				RuleEntry currentRuleEntry = initialTileSpawnRule.ruleEntries[0];
				group = currentRuleEntry.initialGroup;
			}

			return group;
		}

		public void ClearGroup(int group)
		{
			Dictionary<int, Color> gizmoColorCubes = BoardDataProvider.gizmoColorCubes;
			// Removing the shared colour makes the next group lookup choose and store a fresh one.
			if(gizmoColorCubes.ContainsKey(group))
			{
				gizmoColorCubes.Remove(group);
			}
		}

		/// <summary>
		/// Same as CheckInitialGroup, except that entries with no group (-1) get a colour for this
		/// piece alone that is not stored. A piece without rule entries is drawn gray.
		/// </summary>
		public void GetGizmoColorCubes()
		{
			Dictionary<int, Color> gizmoColorCubes = BoardDataProvider.gizmoColorCubes;
			if (initialTileSpawnRule != null && initialTileSpawnRule.ruleEntries != null && initialTileSpawnRule.ruleEntries.Count > 0)
			{
				RuleEntry currentRuleEntry = initialTileSpawnRule.ruleEntries[0];
				if (currentRuleEntry.initialGroup != -1)
				{

					if (gizmoColorCubes.ContainsKey(currentRuleEntry.initialGroup))
					{
						gizmoColor = gizmoColorCubes[currentRuleEntry.initialGroup];
					}
					else
					{
						gizmoColor = GetGizmoColorRandom(currentRuleEntry);
						addToGizmosColor = true;
					}
				}
				else
				{
					gizmoColor = GetGizmoColorRandom(currentRuleEntry);
				}

				if (addToGizmosColor)
				{
					if (gizmoColorCubes.ContainsKey(currentRuleEntry.initialGroup))
					{
						gizmoColorCubes[currentRuleEntry.initialGroup] = gizmoColor;
					}
					else
					{
						gizmoColorCubes.Add(currentRuleEntry.initialGroup, gizmoColor);
					}
				}
			}
			else
			{
				gizmoColor = Color.gray;
			}
		}

		/// <summary>
		/// Also writes gizmoColor as a side effect. A random entry picks an index in [0, count of
		/// available colours for the rule's tile type) and treats it as a TileColorType; otherwise
		/// the entry's fixed colour is used.
		/// </summary>
		private Color GetGizmoColorRandom(RuleEntry entry)
		{
			gizmoColor = new Color();

			Color result = Color.gray;
			TileColorType colorType = TileColorType.None;
			if (entry.randomColor)
			{
				int value = UnityEngine.Random.Range(0, GetAvailableColors((int)entry.RuleTileType).Count);
				colorType = (TileColorType)value;
			}
			else
			{
				colorType = entry.RuleTileColor;
			}
			
			switch (colorType)
			{
				case TileColorType.Blue:
					result = Color.blue;
					break;
				case TileColorType.None:
					result = Color.grey;
					break;
				case TileColorType.Orange:
					// RGB (255, 140, 0) expressed in the 0 to 1 range.
					result = new Color(1f, 140f / 255f, 0f);
					break;
				case TileColorType.Purple:
					result = Color.cyan;
					break;
				case TileColorType.White:
					result = Color.white;
					break;
				case TileColorType.Yellow:
					result = Color.yellow;
					break;
				default:
					break;;
			}
			
			gizmoColor = result;
			
			return result;
		}

		/// <summary>
		/// Collects one colour for each tilesData entry with the matching tile type, keeping
		/// duplicates. It returns an empty list when there is no Board or no BoardDataProvider on
		/// it.
		/// </summary>
		private List<TileColorType> GetAvailableColors(int tileTypeValue = -1)
		{
			var tileColors = new List<TileColorType>();

			if(Board != null)
			{
				var dataProvider = Board.GetComponent<BoardDataProvider>();

				if(dataProvider != null)
				{
					var data = dataProvider.tilesData;
					int tileType = tileTypeValue;
					foreach (var datum in data)
					{
						if ((int) (datum.tile.TileType) == tileType)
						{
							tileColors.Add(datum.tile.TileColor);
						}
					}
				}
			}

			return tileColors;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// Also removed here alongside OnDisable; removing a handler that is not subscribed
			// leaves the delegate unchanged.
			MatchRuleBase.OnMatchRuleRaised -= HandleOnMatchRuleRaised;
		}

		/// <summary>
		/// Match notifications are received only while the piece is enabled.
		/// </summary>
		protected virtual void OnEnable()
		{
			MatchRuleBase.OnMatchRuleRaised += HandleOnMatchRuleRaised;
		}

		protected virtual void OnDisable()
		{
			MatchRuleBase.OnMatchRuleRaised -= HandleOnMatchRuleRaised;
		}

		public override void Lock()
		{
			base.Lock();

			// Relies on InitComponent having created tileSpawner whenever the flag is set. The
			// spawner stays disabled until Unlock.
			if (IsTileSpawner && IsLocked)
			{
				tileSpawner.enabled = false;
			}
		}

		public override void Unlock()
		{
			base.Unlock();

			if(IsTileSpawner && !IsLocked)
			{
				tileSpawner.enabled = true;
			}
		}

		public void TurnOnObjective()
		{
			// Forwards to the view as a TC_DefaultBoardPieceView; the two methods below follow the
			// same pattern.
			if (view != null)
			{
				(view as TC_DefaultBoardPieceView).TurnOnObjective();
			}
		}
		
		public void TurnOffObjective()
		{
			if (view != null)
			{
				(view as TC_DefaultBoardPieceView).TurnOffObjective();
			}
		}
		
		public void TurnTileDestroyedBackground()
		{
			if (view != null)
			{
				(view as TC_DefaultBoardPieceView).TurnTileDestroyed();
			}
		}
	}
}
