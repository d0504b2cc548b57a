using TalteLin.Halfling.Cursors;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Text;

using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Defines a Frame-bound background picture control.
	/// </summary>
	public class Background : Control {
		#region fields
		/// <summary>
		/// Whether background control is currently being moved to the bottom of the parent's control list.
		/// </summary>
		protected bool movingToBack;
		#endregion

		/// <summary>
		/// Constructor; the background covers its parent's client area, draws only its picture and
		/// lets input pass through.
		/// </summary>
		/// <param name="gs">GuiSettings.</param>
		public Background(GuiSettings gs) : base(gs) {
			pos = new RectF(0, 0, gs.Scale.Width, gs.Scale.Height);
			drawFlags = DrawFlags.None;
			drawStatic = true;
			inputTransparent = true;
		}

		#region public properties
		/// <summary>
		/// Parent control.
		/// </summary>
		public override IParent Parent {
			set {
				// The old frame's handler is removed first, so each assignment leaves exactly one
				// subscription, on the current frame.
				if (parent is Frame) {
					(parent as Frame).OrderChanged -= onParentOrderChanged;
				}
				// The base setter runs next so that parent already holds the new value before the
				// frame is asked to lower this control.
				base.Parent = value;
				if (parent is Frame) {
					(parent as Frame).LowerChild(this);
					(parent as Frame).OrderChanged += onParentOrderChanged;
				}
			}
		}

		/// <summary>
		/// Whether control uses absolute coordinates (always in pixels), rather than local coordinates (control size).
		/// </summary>
		public virtual bool UseAbsoluteCoordinates {
			get { return useAbsoluteCoordinates; }
			set {
				useAbsoluteCoordinates = value;
				needCalc = true;
			}
		}

		/// <summary>
		/// Picture to be drawn.
		/// </summary>
		public virtual IPicture Picture {
			get { return picture[0]; }
			set { picture[0] = value; }
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Draws control.
		/// </summary>
		protected override void drawElements() {
			base.drawElements();
			drawPicture();
		}
		#endregion

		#region protected event methods
		/// <summary>
		///  Sets us to the back after order has changed.
		/// </summary>
		/// <param name="frame">Frame.</param>
		protected virtual void onParentOrderChanged(Frame frame) {
			// The guard stops recursion when LowerChild itself raises OrderChanged.
			if (parent is Frame && !movingToBack) {
				// This keeps the background behind its frame's other children whenever the child
				// order changes.
				movingToBack = true;
				(parent as Frame).LowerChild(this);
				movingToBack = false;
			}
		}

		#endregion
	}
}
