/*
 * Holds the view and projection transforms, the clip rect and the render target used for drawing,
 * and raises a per-property event whenever a setter runs. Every change goes through the
 * properties, including in Clone and IntersectClippers, so listeners hear of each one; setters
 * fire even when the new value equals the old. FromDefault sets only an orthogonal projection for
 * the given display, leaving an identity view, an empty clipper and no target.
 */
using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Graphics {
	public delegate void RenderStateDelegate(RenderState renState);
	public class RenderState : ICloneable {
		private ITransform view = Matrix.Identity;
		private ITransform projection = Matrix.Identity;
		private Rect clipper = Rect.Empty;
		private RenderTarget renderTarget = null;

		public event RenderStateDelegate ViewChanged;
		public event RenderStateDelegate ProjectionChanged;
		public event RenderStateDelegate ClipperChanged;
		public event RenderStateDelegate RenderTargetChanged;
		public RenderState() {
		}

		/// <summary>
		/// Transforms and clippers compare by Equals, and the render target compares by reference.
		/// </summary>
		public override bool Equals(object obj) {
			if(obj is RenderState) {
				RenderState ren = (RenderState)obj;
				return
					ren.View.Equals(view) && ren.Projection.Equals(projection) &&
					ren.clipper.Equals(clipper) && ren.renderTarget == renderTarget;
			}
			return false;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}

		object ICloneable.Clone() {
			return Clone();
		}
		public RenderState Clone() {
			// Copies values through the setters of a fresh object, so its events fire but have no
			// listeners yet; subscribers of this instance are not carried over.
			RenderState clone = new RenderState();
			clone.View = View;
			clone.Projection = Projection;
			clone.Clipper = Clipper;
			clone.RenderTarget = this.RenderTarget;
			return clone;
		}

		/// <summary>
		/// An empty clipper means no clipping yet, so the new clipper is taken as is instead of
		/// intersecting to nothing. Clippers that do not overlap give a zero-size clipper off the
		/// origin, which clips everything and stays apart from Rect.Empty.
		/// </summary>
		public Rect IntersectClippers(Rect newClipper) {
			if(Clipper != Rect.Empty) {
				Rect r = Rect.Intersect(Clipper, newClipper);
				// Assigning through Clipper fires ClipperChanged before the result is returned.
				return Clipper = (r != Rect.Empty) ? r : new Rect(-1, -1, 0, 0);
			} else {
				return Clipper = newClipper;
			}
		}

		// Accessors.
		public ITransform View {
			get { return view; }
			set { view = value; invokeViewChanged(); }
		}
		public ITransform Projection {
			get { return projection; }
			set { projection = value; invokeProjectionChanged(); }
		}
		public Rect Clipper {
			get { return clipper; }
			set { clipper = value; invokeClipperChanged(); }
		}
		public RenderTarget RenderTarget {
			get { return renderTarget; }
			set { renderTarget = value; invokeRenderTargetChanged(); }
		}

		public static RenderState FromDefault(Display dis) {
			RenderState ren = new RenderState();
			ren.Projection = Matrix.ProjectionOrthogonal(dis);

			return ren;
		}

		/// <summary>
		/// Each raiser runs after the field is stored, so handlers read the new value.
		/// </summary>
		private void invokeViewChanged() {
			if(ViewChanged != null) ViewChanged(this);
		}
		private void invokeProjectionChanged() {
			if(ProjectionChanged != null) ProjectionChanged(this);
		}
		private void invokeClipperChanged() {
			if(ClipperChanged != null) ClipperChanged(this);
		}
		private void invokeRenderTargetChanged() {
			if(RenderTargetChanged != null) RenderTargetChanged(this);
		}
	}
}
