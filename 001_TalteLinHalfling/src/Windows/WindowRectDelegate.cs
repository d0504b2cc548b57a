using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Windows
{
	/// <summary>Handler of a window event about an area of the window.</summary>
	public delegate void WindowRectDelegate(Window window, Rect area);
}
