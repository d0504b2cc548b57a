namespace TalteLin.Halfling.Windows
{
	/// <summary>Handler of a window event.</summary>
	public delegate void WindowDelegate(Window window);
}
