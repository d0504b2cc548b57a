using System.Drawing;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Game {
	/// <summary>
	/// Gives units and the unit manager the objects they work with.
	/// </summary>
	public interface IUnitSettingsProvider {
		/// <summary>The renderer the units are drawn with.</summary>
		IRenderer Renderer { get; }
		
		/// <summary>The interpolator that smooths unit positions.</summary>
		Interpolator Interpolator { get; }
		
		/// <summary>The timer the unit animations run on.</summary>
		Timer Timer { get; }
		
		/// <summary>The size of the largest unit, by which the visible area is grown.</summary>
		SizeF LargestUnitSize { get; }
	}
}
