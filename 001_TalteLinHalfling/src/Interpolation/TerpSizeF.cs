using System;
using System.Drawing;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>A SizeF with interpolation.</summary>
	public class TerpSizeF : ICloneable {
		private TerpFloat width;
		private TerpFloat height;

		/// <summary>Creates an interpolation-capable SizeF.</summary>
		public TerpSizeF(Interpolator terp) {
			width = new TerpFloat(terp);
			height = new TerpFloat(terp);
		}

		/// <summary>Wraps a PointSize in an interpolated interface.</summary>
		public TerpSizeF(Interpolator terp, SizeF size) {
			width = new TerpFloat(terp, size.Width);
			height = new TerpFloat(terp, size.Height);
		}

		/// <summary>Wraps a set of floats in an interpolated interface.</summary>
		public TerpSizeF(Interpolator terp, float width, float height) {
			this.width = new TerpFloat(terp, width);
			this.height = new TerpFloat(terp, height);
		}

		/// <summary>Wraps a set of TerpFloats in an interpolated interface.</summary>
		public TerpSizeF(TerpFloat width, TerpFloat height) {
			// The components are cloned, so the caller's TerpFloats stay separate from this size.
			this.width = width.Clone();
			this.height = height.Clone();
		}

		/// <summary>Resets the TerpSizeF to its initial state.</summary>
		public void Reset() {
			width.Reset();
			height.Reset();
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpSizeF.</summary>
		public TerpSizeF Clone() {
			// This constructor clones both components, which makes the copy deep.
			return new TerpSizeF(width, height);
		}

		/// <summary>Calls Interpolate to produce an uninterpolated SizeF.</summary>
		/// <returns>An unterpolated SizeF.</returns>
		public SizeF Interpolate() {
			return new SizeF(width.Interpolate(), height.Interpolate());
		}

		#region Properties
		/// <summary>The uninterpolated value.</summary>
		public SizeF Value {
			// This reads the raw target values, with no interpolation.
			get { return new SizeF(width.Value, height.Value); }
			set {
				width.Value = value.Width;
				height.Value = value.Height;
			}
		}

		/// <summary>Distance along the x-axis.</summary>
		public TerpFloat Width {
			// The getter returns a copy, so changing the returned TerpFloat does not affect the
			// size.
			get { return width.Clone(); }
			set { width = value.Clone(); }
		}

		/// <summary>Distance along the y-axis.</summary>
		public TerpFloat Height {
			get { return height.Clone(); }
			set { height = value.Clone(); }
		}
		#endregion
	}
}
