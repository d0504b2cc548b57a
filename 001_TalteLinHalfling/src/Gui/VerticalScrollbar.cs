using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {
	/// <summary>A GUI scrollbar that operates vertically.</summary>
	public class VerticalScrollbar : Scrollbar {
		/// <summary>Creates a VerticalScrollbar.</summary>
		public VerticalScrollbar(GuiSettings gs) : base(gs) { }

		/// <summary>Creates the buttons for the scrollbar.</summary>
		protected override void createButtons() {
			// The "less" button is built from its own settings group, so it can be styled apart
			// from the "more" button.
			buttonLess = new PictureButton(gs.VerticalScrollbarButtonLessGuiSettings);
			buttonLess.Picture = gs.VerticalScrollbarButtonLessPicture;
			buttonLess.Text = gs.VerticalScrollbarButtonLessText;
			buttonLess.DrawFlags = gs.VerticalScrollbarButtonLessDrawFlags;
			buttonMore = new PictureButton(gs.VerticalScrollbarButtonMoreGuiSettings);
			buttonMore.Picture = gs.VerticalScrollbarButtonMorePicture;
			buttonMore.Text = gs.VerticalScrollbarButtonMoreText;
			buttonMore.DrawFlags = gs.VerticalScrollbarButtonMoreDrawFlags;
		}

		/// <summary>Calculates the relative positions of the buttons.</summary>
		protected override void calcButtonPositions() {
			// Positions are relative to the track, which starts one width below the inner area's
			// top, and each button is a square whose side equals the bar's width.
			RectF newPos = new RectF();

			newPos.Left = 0;
			newPos.Right = absInnerPos.Width;
			// The top edge is negative, so this rectangle sits one width above the track, at the
			// top of the inner area. For example, with width 16 it spans Top -16 to Bottom 0.
			newPos.Top = -absInnerPos.Width;
			newPos.Bottom = 0;

			buttonLess.Position = newPos;

			newPos.Left = 0;
			newPos.Right = absInnerPos.Width;
			// This places the button below the track, at the bottom of the inner area. For
			// example, with height 100 and width 16 it spans 68 to 84, that is 84 to 100 of the
			// inner area.
			newPos.Top = absInnerPos.Height - (absInnerPos.Width * 2);
			newPos.Bottom = absInnerPos.Height - absInnerPos.Width;

			buttonMore.Position = newPos;

			// If the bar is shorter than two widths, each button is cut back to meet the other at
			// the midpoint, so they never overlap.
			if(buttonLess.Position.Height + buttonMore.Position.Height
			   > absInnerPos.Height) {
				newPos = buttonLess.Position;
				newPos.Bottom = (absInnerPos.Height) / 2 - absInnerPos.Width;
				buttonLess.Position = newPos;

				newPos = buttonMore.Position;
				newPos.Top = (absInnerPos.Height) / 2 - absInnerPos.Width;
				buttonMore.Position = newPos;
			}
		}

		/// <summary>Calculates the absolute position of the inner client region
		/// of the scrollbar.</summary>
		protected override void calcClientPos() {
			clientPos.Left = absInnerPos.Left;
			clientPos.Right = absInnerPos.Right;
			// The track leaves one width of space at each end for the buttons. For example, a bar
			// from 0 to 100 with width 16 gives a track from 16 to 84.
			clientPos.Top = absInnerPos.Top + absInnerPos.Width;
			clientPos.Bottom = absInnerPos.Bottom - absInnerPos.Width;
		}

		/// <summary>Sets the paddle.</summary>
		protected override void setPaddlePosition(int lower, int upper) {
			paddlePos.Left = clientPos.Left;
			paddlePos.Right = clientPos.Right;
			paddlePos.Top = lower;
			paddlePos.Bottom = upper; 
		}

		#region Abstract method implementations
		/// <summary>Gets the position of the beginning of the track.</summary>
		protected override int getScrollOffset() {
			return clientPos.Top;
		}

		/// <summary>Gets the length of the track.</summary>
		protected override int getScrollLength() {
			return clientPos.Height;
		}

		/// <summary>Gets the position directly beneath the paddle.</summary>
		protected override int getScrollLower() {
			return clientPos.Top;
		}

		/// <summary>Gets the position directly atop the paddle.</summary>
		protected override int getScrollUpper() {
			return clientPos.Bottom;
		}

		/// <summary>Gets the relevant mouse position.</summary>
		protected override int getMousePosition() {
			// Only the Y coordinate is used, because the track runs vertically.
			return gs.Mouse.Location.Y;
		}
		#endregion
	}
}
