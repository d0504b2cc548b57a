namespace TalteLin.Halfling.Input
{
	/// <summary>State of a mouse button.</summary>
	public enum MouseButtonState
	{
		Up, Down
	}
}
