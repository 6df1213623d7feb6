namespace Pelmelio.Core.BoardElement
{
	/// <summary>The special that sends its blast at the goal's tiles; its destroy effect picks them.</summary>
	public class DestroyTargetTile : ComboTileBase
	{
	}
}
