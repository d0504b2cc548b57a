/*
 * A static, input-transparent control that draws one block of text through its own TextRenderer,
 * styled from entry 0 of the GuiSettings text arrays. On each recalculation the renderer is placed
 * over the client area. With AutoShrink set, the control also shrinks to the bounding rectangle of
 * the first base text renderer.
 */
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	public class Label : ControlEx {

		#region Members
		protected TextRenderer textRenderer;
		protected bool autoShrink;
		#endregion

		#region Constructor
		public Label(GuiSettings gs)
			: base(gs) {
			autoShrink = false;
			// Only index 0 of the per-index text settings is used, while wrap and auto-scale come
			// from the shared flags.
			textRenderer = new TextRenderer(gs.Renderer, gs.TextFont[0]);
			textRenderer.Color = gs.TextColor[0];
			textRenderer.BackColor = gs.TextBackColor[0];
			textRenderer.XScale = gs.TextXScale[0];
			textRenderer.YScale = gs.TextYScale[0];
			textRenderer.HAlignment = gs.TextHAlignment[0];
			textRenderer.VAlignment = gs.TextVAlignment[0];
			textRenderer.Wrap = gs.TextWrap;
			textRenderer.Italics = gs.TextItalics[0];
			textRenderer.Underlined = gs.TextUnderlined[0];
			textRenderer.AutoScale = gs.TextAutoScale;
			textRenderer.XYRatio = gs.TextXYRatio[0];
			this.DrawFlags = DrawFlags.None;
			this.DrawStatic = true;
			this.InputTransparent = true;
		}
		#endregion

		#region Properties
		public virtual TextRenderer TextRenderer {
			get {
				return textRenderer;
			}
			set {
				// calcText and drawText use the renderer without a null check; a new renderer
				// takes the client position only at the next recalculation, which needCalc
				// requests.
				if (value == null) {
					throw new HalflingException(this, "Value for TextRenderer may not be null.");
				}
				textRenderer = value;
				this.needCalc = true;
			}
		}

		public virtual bool AutoShrink {
			get {
				return autoShrink;
			}
			set {
				autoShrink = value;
				needCalc = true;
			}
		}
		#endregion

		#region IGui Members
		protected override void calcElements() {
			// The base calculation runs first so that clientPos is current before calcText copies
			// it.
			base.calcElements();
			calcText();
			if (autoShrink) {
				shrink(this.tr[0].BoundingRect.ToRect());
			}
		}

		protected virtual void calcText() {
			textRenderer.Position = clientPos;
		}

		#region IControl Members
		protected override void drawElements() {
			base.drawElements();
			drawText();
		}

		protected override void drawText() {
			textRenderer.Draw();
		}
		#endregion
		#endregion
	}
}
