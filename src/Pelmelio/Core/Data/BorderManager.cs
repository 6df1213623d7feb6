/*
 * Builds decorative border instances around board pieces. CalculateBorder fetches the BorderSet
 * from the current board data if none is held yet and classifies the piece as inner or as a filled
 * edge piece. It then treats each of the four quadrants separately. Per quadrant, the
 * adjacent-row, adjacent-column and diagonal neighbours go to one of three paths: a single
 * None_Filled for filled inner pieces, one chosen border for empty inner pieces, or a filled base
 * plus overlays for filled edge pieces. GetPrefab turns every chosen type into an instance under
 * the parent that Init creates.
 */
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Types;
using Pelmelio.Core.Utils;
using UnityEngine;

namespace Pelmelio.Core.Data
{
    /// <summary>
    /// Border manager used to instantiate Border Logo prefabs
    /// This prefab is just an aestethic util, depending on the BoardPiece type it should
    /// instantiation one or more elements.
    /// </summary>
    public class BorderManager : MonoBehaviour
    {
        /// <summary>
        /// Source of border prefabs. CalculateBorder fills it from the current board data, and
        /// GetPrefab returns null with a warning while it is still null.
        /// </summary>
        protected BorderSet borderSet;

        [HideInInspector]
        public bool selfDestroy;

        protected Transform borderParent;

        /// <summary>
        /// Creates the scene object that border instances are parented to. Call it before building
        /// borders, or each instance gets a null parent and sits at the scene root.
        /// </summary>
        public void Init()
        {
            borderParent = new GameObject("Borders").transform;
        }

        private void Awake()
        {
        }

        /// <summary>
        /// Method used to know when instantiate each border type for a given BoardPiece
        /// This will indicate also in which quadrant we will place the border depending on the
        /// neighbours below it
        /// </summary>
        /// <param name="boardPiece">BoardPiece we will check its neighbours</param>
        public virtual void CalculateBorder(Match3BoardPiece boardPiece)
        {
            if (borderSet == null)
            {
                borderSet = Match3BoardGameLogic.Instance.CurrentBoardData.BorderSet;
            }

            if (boardPiece == null)
            {
                return;
            }

            var isInnerPiece = IsInnerPiece(boardPiece);
            // Each index from 0 to 3 is cast to BorderQuadrant, giving one pass per quadrant
            // value, and each pass creates its own instances.
            for (var borderQuadrantIndex = 0; borderQuadrantIndex < 4; borderQuadrantIndex++)
            {
                var quadrant = (BorderQuadrant)borderQuadrantIndex;
                GetPrefabFromBorderSet(boardPiece, quadrant, isInnerPiece);
            }
        }

        /// <summary>
        /// Returns false only for a non-empty piece in the first or last row or column. Empty edge
        /// pieces and every piece away from the edges count as inner. For example, on an 8 by 8
        /// board a filled piece at row 0, column 3 is not inner, but the same piece when empty is.
        /// </summary>
        protected virtual bool IsInnerPiece(Match3BoardPiece boarPiece)
        {
            if ((boarPiece.BoardPosition.row == 0 ||
                 boarPiece.BoardPosition.col == 0 ||
                 boarPiece.BoardPosition.row == boarPiece.Board.NumRows - 1 ||
                 boarPiece.BoardPosition.col == boarPiece.Board.NumColumns - 1)
                && !boarPiece.IsEmpty)
            {
                return false;
            }

            return true;
        }

        public virtual void GetPrefabFromBorderSet(Match3BoardPiece boardPiece, BorderQuadrant quadrant,
            bool isInnerPiece)
        {
            // Entry 0 is the piece in the adjacent row, entry 1 the piece in the adjacent column
            // and entry 2 the diagonal one. They are passed on as vertical, horizontal and
            // diagonal, and any entry outside the board is null.
            var neighbours = GetNeighbours(boardPiece, boardPiece.BoardPosition.row, boardPiece.BoardPosition.col,
                quadrant);
            // Filled inner pieces get one None_Filled per quadrant, and the fetched neighbours are
            // only used by the other two paths.
            if (isInnerPiece && !boardPiece.IsEmpty)
            {
                GetPrefab(boardPiece, BorderType.None_Filled, quadrant, isInnerPiece);
            }
            else if (isInnerPiece && boardPiece.IsEmpty)
            {
                InstantiateInnerBorderType(boardPiece, quadrant, neighbours[0], neighbours[1], neighbours[2]);
            }
            else
            {
                InstantiateOutterBordersType(boardPiece, quadrant, neighbours[0], neighbours[1], neighbours[2]);
            }
        }

        /// <summary>
        /// Method used to know wich type of Border element we will be instantiate
        /// </summary>
        /// <param name="boardPiece"></param>
        /// <param name="quadrant"></param>
        /// <param name="vertical"></param>
        /// <param name="horizontal"></param>
        /// <param name="diagonal"></param>
        protected virtual void InstantiateInnerBorderType(Match3BoardPiece boardPiece, BorderQuadrant quadrant,
            Match3BoardPiece vertical, Match3BoardPiece horizontal, Match3BoardPiece diagonal)
        {
            // A null neighbour counts as empty here. The branches below are tested in order, and
            // the first match wins. Together they cover every filled or empty combination, so this
            // default survives only through the all-empty branch.
            var borderType = BorderType.None_Empty;
            var isLeft = false;
            var isTop = false;

            switch (quadrant)
            {
                case BorderQuadrant.TopLeft:
                    isLeft = true;
                    isTop = true;
                    break;
                case BorderQuadrant.TopRight:
                    isLeft = false;
                    isTop = true;
                    break;
                case BorderQuadrant.BottomLeft:
                    isLeft = true;
                    isTop = false;
                    break;
                case BorderQuadrant.BottomRight:
                    isLeft = false;
                    isTop = false;
                    break;
            }

            // no neighbours filled
            if ((horizontal == null || horizontal.IsEmpty) &&
                (diagonal == null || diagonal.IsEmpty) &&
                (vertical == null || vertical.IsEmpty))
            {
                borderType = BorderType.None_Empty;
            }
            else if (horizontal != null && !horizontal.IsEmpty && vertical != null && !vertical.IsEmpty)
            {
                // Both orthogonal neighbours filled gives the Outter corner of this quadrant
                // whatever the diagonal holds, e.g. TopLeft becomes Outter_TopLeft.
                if (isLeft)
                {
                    borderType = isTop ? BorderType.Outter_TopLeft : BorderType.Outter_BottomLeft;
                }
                else
                {
                    borderType = isTop ? BorderType.Outter_TopRight : BorderType.Outter_BottomRight;
                }
            }
            else if ((horizontal != null && !horizontal.IsEmpty) &&
                     (vertical == null || vertical.IsEmpty))
            {
                // Only the adjacent-column neighbour filled gives the side of the quadrant, e.g.
                // TopLeft or BottomLeft becomes Inner_Left.
                borderType = isLeft ? BorderType.Inner_Left : BorderType.Inner_Right;
            }
            else if ((horizontal == null || horizontal.IsEmpty) &&
                     (diagonal != null && (!diagonal.IsEmpty
                                           && (vertical == null || vertical.IsEmpty))))
            {
                // Only the diagonal filled gives an inner corner with the opposite horizontal
                // side, e.g. TopLeft becomes Inner_TopRight and BottomRight becomes
                // Inner_BottomLeft.
                if (isLeft)
                {
                    borderType = isTop ? BorderType.Inner_TopRight : BorderType.Inner_BottomRight;
                }
                else
                {
                    borderType = isTop ? BorderType.Inner_TopLeft : BorderType.Inner_BottomLeft;
                }
            }
            else if ((horizontal == null || horizontal.IsEmpty) &&
                     (vertical != null && !vertical.IsEmpty))
            {
                // Only the adjacent-row neighbour filled gives the opposite vertical side: top
                // quadrants get Inner_Bottom, bottom quadrants Inner_Top.
                borderType = isTop ? BorderType.Inner_Bottom : BorderType.Inner_Top;
            }
            
            
            GetPrefab(boardPiece, borderType, quadrant, true);
        }

        protected virtual void InstantiateOutterBordersType(Match3BoardPiece boardPiece, BorderQuadrant quadrant,
            Match3BoardPiece vertical, Match3BoardPiece horizontal, Match3BoardPiece diagonal)
        {
            // Filled edge pieces always get a None_Filled base in each quadrant. Separate overlays
            // are then added for neighbours that lie off the board.
            var borderType = BorderType.None_Filled;
            GetPrefab(boardPiece, borderType, quadrant, true);

            var isLeft = false;
            var isTop = false;

            switch (quadrant)
            {
                case BorderQuadrant.TopLeft:
                    isLeft = true;
                    isTop = true;
                    break;
                case BorderQuadrant.TopRight:
                    isLeft = false;
                    isTop = true;
                    break;
                case BorderQuadrant.BottomLeft:
                    isLeft = true;
                    isTop = false;
                    break;
                case BorderQuadrant.BottomRight:
                    isLeft = false;
                    isTop = false;
                    break;
            }

            // Only a null neighbour, which GetNeighbours leaves for positions outside the board,
            // adds an edge here. An empty piece inside the board adds nothing. Top quadrants get
            // Inner_Top, and left quadrants get Inner_Right when the column neighbour is missing.
            if (vertical == null)
            {
                borderType = isTop ? BorderType.Inner_Top : BorderType.Inner_Bottom;
                GetPrefab(boardPiece, borderType, quadrant, false);
            }

            if (horizontal == null)
            {
                borderType = isLeft ? BorderType.Inner_Right : BorderType.Inner_Left;
                GetPrefab(boardPiece, borderType, quadrant, false);
            }

            // The corner overlay needs the diagonal off the board and neither orthogonal neighbour
            // filled. Example: TopLeft of the piece at row 0, column 0 has all three neighbours
            // null. It therefore gets four instances: None_Filled, Inner_Top, Inner_Right and
            // Inner_BottomLeft.
            if ((diagonal == null) && ((horizontal == null || horizontal.IsEmpty) &&
                                       (vertical == null || vertical.IsEmpty)))
            {
                if (isLeft)
                {
                    borderType = isTop ? BorderType.Inner_BottomLeft : BorderType.Inner_TopLeft;
                }
                else
                {
                    borderType = isTop ? BorderType.Inner_BottomRight : BorderType.Inner_TopRight;
                }

                GetPrefab(boardPiece, borderType, quadrant, false);
            }
        }

        protected Match3BoardPiece[] GetNeighbours(Match3BoardPiece boardPiece, int row, int col,
            BorderQuadrant quadrant)
        {
            // Top quadrants look at row-1 and bottom ones at row+1; left quadrants at col-1 and
            // right ones at col+1. Entries outside the board stay null.
            var neighbours = new Match3BoardPiece[3];

            int horizontalNeighbourIndex = -1, verticalNeighbourIndex = -1;
            switch (quadrant)
            {
                case BorderQuadrant.TopLeft:
                    horizontalNeighbourIndex = row - 1;
                    verticalNeighbourIndex = col - 1;
                    break;
                case BorderQuadrant.TopRight:
                    horizontalNeighbourIndex = row - 1;
                    verticalNeighbourIndex = col + 1;
                    break;
                case BorderQuadrant.BottomLeft:
                    horizontalNeighbourIndex = row + 1;
                    verticalNeighbourIndex = col - 1;
                    break;
                case BorderQuadrant.BottomRight:
                    horizontalNeighbourIndex = row + 1;
                    verticalNeighbourIndex = col + 1;
                    break;
            }

            if (horizontalNeighbourIndex >= 0 && horizontalNeighbourIndex < boardPiece.Board.NumRows)
            {
                neighbours[0] = boardPiece.Board[horizontalNeighbourIndex, col];
            }

            if (verticalNeighbourIndex >= 0 && verticalNeighbourIndex < boardPiece.Board.NumColumns)
            {
                neighbours[1] = boardPiece.Board[row, verticalNeighbourIndex];
            }

            // The diagonal needs both indices in range. For TopRight at row 0 the row index is -1,
            // so entries 0 and 2 stay null while entry 1 may still be set.
            if (horizontalNeighbourIndex >= 0 && horizontalNeighbourIndex < boardPiece.Board.NumRows &&
                verticalNeighbourIndex >= 0 && verticalNeighbourIndex < boardPiece.Board.NumColumns)
            {
                neighbours[2] = boardPiece.Board[horizontalNeighbourIndex, verticalNeighbourIndex];
            }

            return neighbours;
        }

        /// <summary>
        /// Searches borderSet.prefabs in order and instantiates the first prefab whose
        /// Match3ElementBorder type equals the requested one. The instance is placed at the piece's
        /// position under the Borders parent, named after the type and initialised with the
        /// quadrant and flag. Returns null without creating anything when no set is loaded or no
        /// prefab has that type. Every prefab is expected to carry a Match3ElementBorder, because
        /// the component is read without a check.
        /// </summary>
        public virtual Match3ElementBorder GetPrefab(Match3BoardPiece boardPiece, BorderType type,
            BorderQuadrant quadrant, bool isInnerPiece)
        {
            if (borderSet == null)
            {
                Debug.LogWarning("You must provide a BorderSet or disable 'Enable Border Manager' check from Config Level");
                return null;
            }
            for (var i = 0; i < borderSet.prefabs.Length; i++)
            {
                if (borderSet.prefabs[i].GetComponent<Match3ElementBorder>().Match3BorderType == type)
                {
                    var go = Instantiate(borderSet.prefabs[i]).GetComponent<Match3ElementBorder>();
                    go.BoardPiece = boardPiece;
                    go.transform.parent = borderParent;
                    go.transform.position = boardPiece.transform.position;
                    go.transform.name = type.ToString();
                    go.Init(quadrant, isInnerPiece);
                    return go;
                }
            }

            return null;
        }
    }
}
