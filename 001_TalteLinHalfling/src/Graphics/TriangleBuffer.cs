using System;

using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Graphics {
	/// <summary>
	/// Defines a triangle buffer.
	/// </summary>
	public abstract class TriangleBuffer {
		/// <summary>
		/// The triangle's at specified indexes.
		/// </summary>
		/// <param name="i">Index.</param>
		public Triangle this[int i] {
			// The indexer only forwards to ReadTriangle and WriteTriangle, so any range checking
			// is up to the derived buffer.
			get { return ReadTriangle(i); }
			// Assigning through the indexer has exactly the same effect as calling WriteTriangle
			// with that index.
			set { WriteTriangle(i, value); }
		}

		/// <summary>
		/// Reads the specified triangle indexes.
		/// </summary>
		/// <param name="index">Triangle index.</param>
		/// <returns>Triangle.</returns>
		public abstract Triangle ReadTriangle(int index);

		/// <summary>
		/// Writes the specified triangle to the specified index.
		/// </summary>
		/// <param name="index">Triangle index.</param>
		/// <param name="tri">Triangle.</param>
		public abstract void WriteTriangle(int index, Triangle tri);

		/// <summary>
		/// The amount of triangles in buffer.
		/// </summary>
		public abstract int Size { get; set; }

	}
}
