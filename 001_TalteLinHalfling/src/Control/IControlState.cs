namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// A state of the program that hands the controller its call set.
	/// </summary>
	public interface IControlState
	{
		/// <summary>
		/// Gets the call set that runs this state.
		/// </summary>
		CallSet GetCallSet();
	}
}
