namespace TalteLin.Halfling.Cursors
{
	/// <summary>
	/// The delegate of the cursor manager events.
	/// </summary>
	public delegate void CursorManagerDelegate(CursorManager cm);
}
