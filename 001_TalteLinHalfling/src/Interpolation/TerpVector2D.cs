using System;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>A Vector2D with interpolation.</summary>
	public class TerpVector2D : ICloneable {
		private TerpFloat x;
		private TerpFloat y;

		/// <summary>Creates an interpolation-capable Vector2D.</summary>
		public TerpVector2D(Interpolator terp) {
			x = new TerpFloat(terp);
			y = new TerpFloat(terp);
		}

		/// <summary>Wraps a Vector2D in an interpolated interface.</summary>
		public TerpVector2D(Interpolator terp, Vector2D vec) {
			x = new TerpFloat(terp, vec.X);
			y = new TerpFloat(terp, vec.Y);
		}

		/// <summary>Wraps a float in an interpolated interface.</summary>
		public TerpVector2D(Interpolator terp, float x, float y) {
			this.x = new TerpFloat(terp, x);
			this.y = new TerpFloat(terp, y);
		}

		/// <summary>Wraps a TerpFloat in an interpolated interface.</summary>
		public TerpVector2D(TerpFloat x, TerpFloat y) {
			// The components are cloned, so the new vector never shares state with the arguments.
			this.x = x.Clone();
			this.y = y.Clone();
		}

		/// <summary>Resets the TerpVector2D to its initial state.</summary>
		public void Reset() {
			x.Reset();
			y.Reset();
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpVector2D.</summary>
		public TerpVector2D Clone() {
			// This constructor clones both components, which makes the copy deep.
			return new TerpVector2D(x, y);
		}

		/// <summary>Calls Interpolate to produce an uninterpolated Vector2D.</summary>
		/// <returns>An uninterpolated Vector2D.</returns>
		public Vector2D Interpolate() {
			return new Vector2D(x.Interpolate(), y.Interpolate());
		}

		#region Properties
		/// <summary>The uninterpolated value.</summary>
		public Vector2D Value {
			// This reads the raw target values, with no interpolation.
			get { return new Vector2D(x.Value, y.Value); }
			set {
				x.Value = value.X;
				y.Value = value.Y;
			}
		}

		/// <summary>The x axis.</summary>
		public TerpFloat X {
			// The getter returns a copy, so changing the returned TerpFloat does not affect the
			// vector.
			get { return x.Clone(); }
			set { x = value.Clone(); }
		}

		/// <summary>The y axis.</summary>
		public TerpFloat Y {
			get { return y.Clone(); }
			set { y = value.Clone(); }
		}
		#endregion
	}
}
