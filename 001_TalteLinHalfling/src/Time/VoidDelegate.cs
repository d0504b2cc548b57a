namespace TalteLin.Halfling.Time
{
	/// <summary>
	/// A delegate that takes and returns nothing.
	/// </summary>
	public delegate void VoidDelegate();
}
