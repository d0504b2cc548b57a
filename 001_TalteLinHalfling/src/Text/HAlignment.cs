namespace TalteLin.Halfling.Text
{
	/// <summary>
	/// Horizontal alignment of text.
	/// </summary>
	public enum HAlignment
	{
		Left,
		Center,
		Right
	}
}
