/*
 * Draws a toggleable button with a checkbox square at its left edge. It reuses the selection logic
 * of its base and picks the box picture from the selected flag and the current state index.
 */
using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	/// <summary>Can be toggled and checked on or off.</summary>
	public class CheckButton: SelectableItem {
		public CheckButton(GuiSettings gs): base(gs) {
			// Lets a second click on a checked button clear it instead of selecting it again.
			this.Deselectable = true;
		}

		// helper functions
		protected override void calcClientPos() {
			clientPos = absInnerPos;
			// Reserves a square as wide as the inner height for the box; e.g. inner left 10 and
			// height 20 give client left 30.
			clientPos.Left = absInnerPos.Left + absInnerPos.Height;
		}

		protected override void drawTiles() {
			base.drawTiles(); // draw as a button

			drawCheckBox(); // draw checkbox on top
		}

		protected virtual void drawCheckBox() {
			if(selected) {
				gs.Renderer.DrawQuad(new RectF(absInnerPos.Left, clientPos.Top, clientPos.Left - absInnerPos.Left, clientPos.Height), 0.0f, 0.0f, 0.0f, (Angle)0.0f, new PointF(0.5f, 0.5f), gs.CheckButtonSelectedPicture[stateIndex].Color, gs.CheckButtonSelectedPicture[stateIndex].Image, gs.CheckButtonSelectedPicture[stateIndex].Source);
			} else {
				gs.Renderer.DrawQuad(new RectF(absInnerPos.Left, clientPos.Top, clientPos.Left - absInnerPos.Left, clientPos.Height), 0.0f, 0.0f, 0.0f, (Angle)0.0f, new PointF(0.5f, 0.5f), gs.CheckButtonDeselectedPicture[stateIndex].Color, gs.CheckButtonDeselectedPicture[stateIndex].Image, gs.CheckButtonDeselectedPicture[stateIndex].Source);
			}
		}
	}
}
