namespace TalteLin.Halfling.Utilities
{
	/// <summary>
	/// The direction a <see cref="DepthCounter"/> counts in.
	/// </summary>
	public enum DepthMode
	{
		/// <summary>Each depth is greater than the last.</summary>
		Increasing,
		/// <summary>Each depth is lower than the last.</summary>
		LowerFinalDepth
	}
}
