using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Interpolation {
	/// <summary>A RectF with interpolation.</summary>
	public class TerpRectF : ICloneable {
		private TerpPointF loc;
		private TerpSizeF size;

		/// <summary>Creates an interpolation-capable RectF.</summary>
		public TerpRectF(Interpolator terp) {
			loc = new TerpPointF(terp);
			size = new TerpSizeF(terp);
		}

		/// <summary>Wraps a RectF in an interpolated interface.</summary>
		public TerpRectF(Interpolator terp, RectF rect) {
			loc = new TerpPointF(terp, rect.Location);
			size = new TerpSizeF(terp, rect.Size);
		}

		/// <summary>Wraps a PointF and a SizeF in an interpolated interface.</summary>
		public TerpRectF(Interpolator terp, PointF loc, SizeF size) {
			this.loc = new TerpPointF(terp, loc);
			this.size = new TerpSizeF(terp, size);
		}

		/// <summary>Wraps a set of floats in an interpolated interface.</summary>
		public TerpRectF(Interpolator terp, float x, float y, float width, float height) {
			loc = new TerpPointF(terp, x, y);
			size = new TerpSizeF(terp, width, height);
		}

		/// <summary>Wraps a pair of TerpPoints in an interpolated interface.</summary>
		public TerpRectF(TerpPointF loc, TerpSizeF size) {
			// Both parts are cloned, so the rectangle holds its own state.
			this.loc = loc.Clone();
			this.size = size.Clone();
		}

		/// <summary>Wraps a set of TerpFloats in an interpolated interface.</summary>
		public TerpRectF(TerpFloat x, TerpFloat y, TerpFloat width, TerpFloat height) {
			// The TerpPointF and TerpSizeF constructors clone these floats.
			loc = new TerpPointF(x, y);
			size = new TerpSizeF(width, height);
		}

		/// <summary>Resets the TerpRectF to its initial state.</summary>
		public void Reset() {
			loc.Reset();
			size.Reset();
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>Returns a copy of the TerpRectF.</summary>
		public TerpRectF Clone() {
			return new TerpRectF(loc, size);
		}

		/// <summary>Calls Interpolate to produce an uninterpolated RectF.</summary>
		/// <returns>An unterpolated RectF</returns>
		public RectF Interpolate() {
			return new RectF(loc.Interpolate(), size.Interpolate());
		}

		#region Properties
		/// <summary>The uninterpolated value.</summary>
		public RectF Value {
			// The rectangle is built from its location and size.
			get { return new RectF(loc.Value, size.Value); }
			set {
				loc.Value = value.Location;
				size.Value = value.Size;
			}
		}

		/// <summary>The upper right corner of the rectangle.</summary>
		public TerpPointF Location {
			// The getter returns a copy, so changes to the result are not kept.
			get { return loc.Clone(); }
			set { loc = value.Clone(); }
		}

		/// <summary>The rectangle's size.</summary>
		public TerpSizeF Size {
			get { return size.Clone(); }
			set { size = value.Clone(); }
		}

		/// <summary>The x coordinate of 'Location'.</summary>
		public TerpFloat X {
			// Through the loc.X getter this returns a copy, so changing its fields does not affect
			// the rectangle.
			get { return loc.X; }
			// This replaces the component with a clone of the value.
			set { loc.X = value; }
		}

		/// <summary>The y coordinate of 'Location'.</summary>
		public TerpFloat Y {
			get { return loc.Y; }
			set { loc.Y = value; }
		}

		/// <summary>The width of 'Size'.</summary>
		public TerpFloat Width {
			// This returns a copy made by size.Width.
			get { return size.Width; }
			set { size.Width = value; }
		}

		/// <summary>The height of 'Size'.</summary>
		public TerpFloat Height {
			get { return size.Height; }
			set { size.Height = value; }
		}
		#endregion
	}
}
