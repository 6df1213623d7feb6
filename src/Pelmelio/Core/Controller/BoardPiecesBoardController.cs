/*
 * Holds the list of match-3 board pieces for a board controller.
 */
using System.Collections.Generic;

namespace Pelmelio.Core.Controller {
    public class BoardPiecesBoardController : AbstractBoardController {
        public List<Pelmelio.Core.BoardElement.Match3BoardPiece> boardPieces;
    }
}
