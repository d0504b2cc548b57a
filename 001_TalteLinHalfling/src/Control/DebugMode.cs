namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// What debug text the controller draws.
	/// </summary>
	public enum DebugMode
	{
		/// <summary>No debug text.</summary>
		None,
		/// <summary>The frame rate in the upper-left corner.</summary>
		FpsInCorner,
		/// <summary>The frame rate beside the cursor.</summary>
		FpsFollowsCursor,
		/// <summary>The debug text of every device.</summary>
		Full,
		/// <summary>Same as <see cref="FpsInCorner"/>.</summary>
		Corner = FpsInCorner,
		/// <summary>Same as <see cref="FpsFollowsCursor"/>.</summary>
		Cursor = FpsFollowsCursor
	}
}
