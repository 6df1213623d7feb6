namespace Pelmelio.Core.BoardElement
{
	/// <summary>
	/// The tile to bring down: when it comes to rest on the last row in play it removes itself,
	/// which the drop goal counts.
	/// </summary>
	public class RescueTile : DefaultTile
	{
		public bool IsSelfRemoved { get; private set; }

		public override void RaiseEventTileMovingStopped()
		{
			base.RaiseEventTileMovingStopped();
			if (BoardPiece != null && !IsDestroying && BoardPiece.BoardPosition.row >= Board.BottomRow)
			{
				IsSelfRemoved = true;
				Destroy(this, true);
			}
		}
	}
}
