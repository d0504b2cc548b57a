namespace TalteLin.Halfling.Windows
{
	/// <summary>Handler of a window event that answers true or false.</summary>
	public delegate bool WindowRetBoolDelegate(Window window);
}
