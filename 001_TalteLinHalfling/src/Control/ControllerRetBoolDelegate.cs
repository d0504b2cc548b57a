namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// A call set callback that answers yes or no.
	/// </summary>
	public delegate bool ControllerRetBoolDelegate(Controller con);
}
