namespace Pelmelio.Core.Utils
{
	/// <summary>The screen's orientation as the board camera configs know it (GM3OrientationManager raises its changes).</summary>
	public enum GM3ScreenOrientation
	{
		Landscape,
		Portrait
	}
}
