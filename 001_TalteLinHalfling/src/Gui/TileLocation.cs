namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Tile indices of the 3x3 grid, numbered 0 to 8 in rows from top-left.
	/// </summary>
	public sealed class TileLocation {
		/// <summary>Center tile.</summary>
		public const int Center = 4;
	}
}
