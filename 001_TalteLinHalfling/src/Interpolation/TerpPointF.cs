using System;
using System.Drawing;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>A PointF with interpolation.</summary>
	public class TerpPointF : ICloneable {
		private TerpFloat x;
		private TerpFloat y;

		/// <summary>Creates an interpolation-capable PointF.</summary>
		public TerpPointF(Interpolator terp) {
			x = new TerpFloat(terp);
			y = new TerpFloat(terp);
		}

		/// <summary>Wraps a PointF in an interpolated interface.</summary>
		public TerpPointF(Interpolator terp, PointF point) {
			x = new TerpFloat(terp, point.X);
			y = new TerpFloat(terp, point.Y);
		}

		/// <summary>Wraps a float in an interpolated interface.</summary>
		public TerpPointF(Interpolator terp, float x, float y) {
			this.x = new TerpFloat(terp, x);
			this.y = new TerpFloat(terp, y);
		}

		/// <summary>Wraps a TerpFloat in an interpolated interface.</summary>
		public TerpPointF(TerpFloat x, TerpFloat y) {
			// The components are cloned, so the new point never shares state with the TerpFloats
			// passed in.
			this.x = x.Clone();
			this.y = y.Clone();
		}

		/// <summary>Resets the TerpPointF to its initial state.</summary>
		public void Reset() {
			x.Reset();
			y.Reset();
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpPointF.</summary>
		public TerpPointF Clone() {
			// This constructor clones both components, which makes the copy deep.
			return new TerpPointF(x, y);
		}

		/// <summary>Calls Interpolate to produce an uninterpolated PointF.</summary>
		/// <returns>An uninterpolated PointF.</returns>
		public PointF Interpolate() {
			return new PointF(x.Interpolate(), y.Interpolate());
		}

		#region Properties
		/// <summary>The uninterpolated value.</summary>
		public PointF Value {
			// This reads the raw target values, with no interpolation.
			get { return new PointF(x.Value, y.Value); }
			set {
				x.Value = value.X;
				y.Value = value.Y;
			}
		}

		/// <summary>The x coordinate.</summary>
		public TerpFloat X {
			// The getter returns a copy, so changing the returned TerpFloat does not affect this
			// point.
			get { return x.Clone(); }
			set { x = value.Clone(); }
		}

		/// <summary>The y coordinate.</summary>
		public TerpFloat Y {
			get { return y.Clone(); }
			set { y = value.Clone(); }
		}
		#endregion
	}
}
