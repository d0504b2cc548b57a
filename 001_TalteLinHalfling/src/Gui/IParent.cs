using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// A Gui that holds others: children lay themselves out in its client area and take their
	/// state from it.
	/// </summary>
	public interface IParent {
		/// <summary>
		/// State the children inherit.
		/// </summary>
		State InheritableState { get; }

		/// <summary>
		/// Absolute client area the children are laid out in.
		/// </summary>
		Rect ClientPosition { get; }
	}
}
