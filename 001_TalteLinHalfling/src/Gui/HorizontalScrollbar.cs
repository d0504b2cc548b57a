/*
 * Maps the generic scrollbar onto the horizontal axis. The base Scrollbar calls these overrides
 * for its buttons, track and paddle, and they supply X coordinates, widths and the mouse X. The
 * height of the inner area serves as the button size. Button settings, pictures, text and draw
 * flags come from the horizontal fields of GuiSettings.
 */
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	public class HorizontalScrollbar : Scrollbar {

		public HorizontalScrollbar(GuiSettings gs)
			: base(gs) {
		}

		#region Abstract, Protected, and Private Methods

		#region ScrollBarBase Methods
		/// <summary>
		/// Runs from the Scrollbar constructor before this class's own constructor body, so it can
		/// rely only on state the base constructors have set.
		/// </summary>
		protected override void createButtons() {
			buttonLess = new PictureButton(gs.HorizontalScrollbarButtonLessGuiSettings);
			buttonLess.Picture = gs.HorizontalScrollbarButtonLessPicture;
			buttonLess.Text = gs.HorizontalScrollbarButtonLessText;
			buttonLess.DrawFlags = gs.HorizontalScrollbarButtonLessDrawFlags;

			buttonMore = new PictureButton(gs.HorizontalScrollbarButtonMoreGuiSettings);
			buttonMore.Picture = gs.HorizontalScrollbarButtonMorePicture;
			buttonMore.Text = gs.HorizontalScrollbarButtonMoreText;
			buttonMore.DrawFlags = gs.HorizontalScrollbarButtonMoreDrawFlags;

		}

		protected override void calcButtonPositions() {
			RectF r;
			r = new RectF();
			r.Left = -absInnerPos.Height;
			r.Right = 0;
			r.Top = 0;
			r.Bottom = absInnerPos.Height;
			buttonLess.Position = r;
			// With inner width 100 and height 20, buttonLess spans -20 to 0 and buttonMore spans
			// 60 to 80.
			r.Left = absInnerPos.Width - absInnerPos.Height * 2;
			r.Right = absInnerPos.Width - absInnerPos.Height;
			r.Top = 0;
			r.Bottom = absInnerPos.Height;
			buttonMore.Position = r;

			// Handle the case where the buttons would overlap.
			if (buttonLess.Position.Width + buttonMore.Position.Width
				> absInnerPos.Width) {
				// With width 30 and height 20, the two 20-wide buttons exceed 30, so buttonLess
				// gets Right -5 and buttonMore gets Left -5.
				r = buttonLess.Position;
				r.Right = absInnerPos.Width / 2 - absInnerPos.Height;
				buttonLess.Position = r;

				r = buttonMore.Position;
				r.Left = absInnerPos.Width / 2 - absInnerPos.Height;
				buttonMore.Position = r;
			}
		}

		protected override void calcClientPos() {
			// The track sits one inner height in from each end: with Left 0, Right 100 and height
			// 20 it spans 20 to 80.
			clientPos.Left = absInnerPos.Left + absInnerPos.Height;
			clientPos.Right = absInnerPos.Right - absInnerPos.Height;
			clientPos.Top = absInnerPos.Top;
			clientPos.Bottom = absInnerPos.Bottom;
		}

		/// <summary>
		/// Takes the bounds computed by calcPaddlePosition and stretches the paddle over the full
		/// track height.
		/// </summary>
		protected override void setPaddlePosition(int lower, int upper) {
			paddlePos.Left = lower;
			paddlePos.Right = upper;
			paddlePos.Top = clientPos.Top;
			paddlePos.Bottom = clientPos.Bottom;
		}

		protected override int getScrollOffset() {
			return clientPos.Left;
		}

		protected override int getScrollLength() {
			return clientPos.Width;
		}

		protected override int getScrollLower() {
			return clientPos.Left;
		}

		protected override int getScrollUpper() {
			return clientPos.Right;
		}

		protected override int getMousePosition() {
			return gs.Mouse.Location.X;
		}
		#endregion

		#endregion
	}
}
