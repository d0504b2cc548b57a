using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Interpolation;

namespace TalteLin.Halfling.Game {
	/// <summary>
	/// Gives a <see cref="View2D"/> the objects and speeds it works with.
	/// </summary>
	public interface IViewSettingsProvider {
		/// <summary>The renderer whose view is set.</summary>
		IRenderer Renderer { get; }
		
		/// <summary>The mouse for edge panning and wheel zoom.</summary>
		Mouse Mouse { get; }
		
		/// <summary>The keyboard for the pan and zoom keys.</summary>
		Keyboard Keyboard { get; }
		
		/// <summary>The interpolator giving the time passed.</summary>
		Interpolator Interpolator { get; }
		
		/// <summary>How far the view pans per update, on each axis.</summary>
		Vector2D ScrollSpeed { get; }
		
		/// <summary>How much the zoom changes per update.</summary>
		float ZoomSpeed { get; }
	}
}
