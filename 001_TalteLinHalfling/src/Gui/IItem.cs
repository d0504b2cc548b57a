using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// A Gui that can be held and selected in a list.
	/// </summary>
	public interface IItem : IGui {
		/// <summary>
		/// List the item is held in.
		/// </summary>
		IList ParentList { set; }

		/// <summary>
		/// Absolute outer position.
		/// </summary>
		Rect AbsolutePosition { get; set; }
	}
}
