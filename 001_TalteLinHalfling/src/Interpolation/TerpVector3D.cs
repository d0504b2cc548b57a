using System;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>A Vector3D with interpolation.</summary>
	public class TerpVector3D : ICloneable {
		private TerpFloat x;
		private TerpFloat y;
		private TerpFloat z;

		/// <summary>Creates an interpolation-capable Vector3D.</summary>
		public TerpVector3D(Interpolator terp) {
			x = new TerpFloat(terp);
			y = new TerpFloat(terp);
			z = new TerpFloat(terp);
		}

		/// <summary>Wraps a Vector3D in an interpolated interface.</summary>
		public TerpVector3D(Interpolator terp, Vector3D vec) {
			x = new TerpFloat(terp, vec.X);
			y = new TerpFloat(terp, vec.Y);
			z = new TerpFloat(terp, vec.Z);
		}

		/// <summary>Wraps a Vector3D in an interpolated interface.</summary>
		public TerpVector3D(Interpolator terp, float x, float y, float z) {
			this.x = new TerpFloat(terp, x);
			this.y = new TerpFloat(terp, y);
			this.z = new TerpFloat(terp, z);
		}

		/// <summary>Wraps a TerpFloat in an interpolated interface.</summary>
		public TerpVector3D(TerpFloat x, TerpFloat y, TerpFloat z) {
			// All three components are cloned, so the vector never shares state with the
			// arguments.
			this.x = x.Clone();
			this.y = y.Clone();
			this.z = z.Clone();
		}

		/// <summary>Resets the TerpVector3D to its initial state.</summary>
		public void Reset() {
			x.Reset();
			y.Reset();
			z.Reset();
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpVector3D.</summary>
		public TerpVector3D Clone() {
			// This constructor clones all three components, which makes the copy deep.
			return new TerpVector3D(x, y, z);
		}

		/// <summary>Calls Interpolate to produce an uninterpolated Vector3D.</summary>
		/// <returns>An uninterpolated Vector3D.</returns>
		public Vector3D Interpolate() {
			return new Vector3D(x.Interpolate(), y.Interpolate(), z.Interpolate());
		}

		#region Properties
		/// <summary>The uninterpolated value.</summary>
		public Vector3D Value {
			// This reads the raw target values, with no interpolation.
			get { return new Vector3D(x.Value, y.Value, z.Value); }
			set {
				x.Value = value.X;
				y.Value = value.Y;
				z.Value = value.Z;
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

		/// <summary>The z axis.</summary>
		public TerpFloat Z {
			get { return z.Clone(); }
			set { z = value.Clone(); }
		}
		#endregion
	}
}
