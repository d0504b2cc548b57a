using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Game {
	/// <summary>
	/// An object that can be placed in a <see cref="BspTree"/>.
	/// </summary>
	public interface IBspObject {
		/// <summary>
		/// The area the object covers.
		/// </summary>
		RectF Position { get; }
	}
}
