using Pelmelio.Core.BoardElement;

/// <summary>The game's board cell (its view is a TC_DefaultBoardPieceView).</summary>
public class TC_DefaultBoardPiece : Match3BoardPiece
{
}
