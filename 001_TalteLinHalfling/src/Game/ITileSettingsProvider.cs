using System.Drawing;
using TalteLin.Halfling.Graphics;
using TalteLin.Utilities;

namespace TalteLin.Halfling.Game {
	/// <summary>
	/// Gives tile maps and tile types the objects they work with.
	/// </summary>
	public interface ITileSettingsProvider {
		/// <summary>The size of one tile.</summary>
		SizeF TileSize { get; }
		
		/// <summary>Every tile type of the map.</summary>
		TileType[] TileTypes { get; }
		
		/// <summary>The random number generator for random maps.</summary>
		Rand Rand { get; }
		
		/// <summary>The renderer the tiles are drawn with.</summary>
		IRenderer Renderer { get; }
	}
}
