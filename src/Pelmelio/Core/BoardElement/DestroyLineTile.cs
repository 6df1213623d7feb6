namespace Pelmelio.Core.BoardElement
{
	/// <summary>The row or column blaster; its destroy effect clears the line.</summary>
	public class DestroyLineTile : ComboTileBase
	{
	}
}
