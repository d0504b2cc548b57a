namespace TalteLin.Halfling.Text
{
	/// <summary>
	/// Vertical alignment of text.
	/// </summary>
	public enum VAlignment
	{
		Top,
		Center,
		Bottom
	}
}
