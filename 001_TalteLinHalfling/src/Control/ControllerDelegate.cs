namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// The delegate of the call set callbacks.
	/// </summary>
	public delegate void ControllerDelegate(Controller con);
}
