/*
 * Records one tile's move in a reshuffle as the tile plus its starting and final board pieces.
 */
using UnityEngine;
using Pelmelio.Core.BoardElement;

namespace Pelmelio.Core.Finder
{
    public class ShuffleInfo
    {
        public DefaultTile tile;
        public Match3BoardPiece initialBoardPiece;
        public Match3BoardPiece finalBoardPiece;

        public bool IsShuffled
        {
            get
            {
                // True only when a tile and a final piece exist and the final piece differs from
                // the initial one.
                return tile != null && finalBoardPiece != null && initialBoardPiece != finalBoardPiece;
            }
        }
    }
}
