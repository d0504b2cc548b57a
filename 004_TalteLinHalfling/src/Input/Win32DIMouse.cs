/*
 * Reads the mouse through DirectInput and keeps the system cursor in step with a Win32 window.
 * Poll must run once per frame. It keeps the previous state for edge detection and pulls the
 * cursor back inside the trap area. It then reads the new device state and cursor position, and
 * hides or shows the cursor as it enters or leaves the client area. The button queries compare the
 * last two polled states. Trap and Untrap change the system clip rectangle, which Poll also
 * enforces.
 */
using System.Drawing;
using Microsoft.DirectX.DirectInput;
using HMouseButtons = TalteLin.Halfling.Input.MouseButton;
using HMouseButtonState = TalteLin.Halfling.Input.MouseButtonState;
using HalflingException = TalteLin.Halfling.HalflingException;
using HRect = TalteLin.Halfling.Geometry.Rect;
using MouseState = Microsoft.DirectX.DirectInput.MouseState;
using SWCursor = System.Windows.Forms.Cursor;
using Win32BaseWindow = TalteLin.Halfling.Windows.Win32BaseWindow;
using HMouse = TalteLin.Halfling.Input.Mouse;

namespace TalteLin.Halfling.Input {
    public class Win32DIMouse : HMouse {
        /// <summary>
        /// High bit of a DirectInput button byte, set while the button is held.
        /// </summary>
        private const byte BUTTON_DOWN = 0x80;

        private Win32BaseWindow window;
        private Device dev;
        private bool hideCursor, hidden = false;
        private MouseState ms, lastMs;
        private Point loc, sloc;
        private HRect untrapArea, clip;

        public Win32DIMouse(Win32BaseWindow window, bool hideCursor) : base() {
            this.window = window;
            this.hideCursor = hideCursor;
            // Both start as the system clip at construction, so an Untrap before any Trap puts
            // back the same clip.
            clip = untrapArea = SWCursor.Clip;

            dev = new Device(SystemGuid.Mouse);
            dev.Acquire();
        }

        public override void Poll() {
            lastMs = ms;
            // Mono ignores Cursor.Clip under X11, so a cursor outside the clip is put back inside
            // it before the motion is read.
            sloc = SWCursor.Position;
            // Right and Bottom are exclusive, hence the -1. For example, with a clip from X 100 to
            // a Right of 740, a cursor at X 800 moves to Min(Max(800, 100), 739) = 739.
            if (!clip.Contains(sloc))
                SWCursor.Position = new Point(System.Math.Min(System.Math.Max(sloc.X, clip.Left), clip.Right - 1),
                                              System.Math.Min(System.Math.Max(sloc.Y, clip.Top), clip.Bottom - 1));
            ms = dev.CurrentMouseState;
            sloc = SWCursor.Position;
            // loc is in client coordinates, so the range checks below compare it with 0 and the
            // window's size.
            loc = window.Control.PointToClient(sloc);

            if (hideCursor) {
                if (loc.X >= 0 && loc.X < window.Size.Width
                        && loc.Y >= 0 && loc.Y < window.Size.Height) {
                    if (!hidden) {
                        SWCursor.Hide();
                        hidden = true;
                    }
                    // Returning here skips the show branch for as long as the cursor stays over
                    // the client area.
                    return;
                }

                // When the cursor leaves the client area with hiding on, it is shown again so it
                // is visible over other windows.
                if (hidden) {
                    SWCursor.Show();
                    hidden = false;
                }
            }
            else if (loc.X < 0 || loc.X >= window.Size.Width
                    || loc.Y < 0 || loc.Y >= window.Size.Height) {
                if (hidden) {
                    // One Show undoes the one Hide made on entry, so the display count goes back
                    // to where it was.
                    SWCursor.Show();
                    hidden = false;
                }
            }
        }

        public override bool ButtonDown(HMouseButtons b) {
            return (ms.GetMouseButtons()[buttonsToIndex(b)] & BUTTON_DOWN) != 0;
        }
        /// <summary>
        /// lastMs is the state saved by the previous Poll. A null button array counts as not down.
        /// </summary>
        public override bool ButtonWasDown(HMouseButtons b) {
            return (lastMs.GetMouseButtons() != null) && (lastMs.GetMouseButtons()[buttonsToIndex(b)] & BUTTON_DOWN) != 0;
        }
        /// <summary>
        /// Pressed and Released are true only for the one Poll where the state changes, for example
        /// down now and up before.
        /// </summary>
        public override bool ButtonPressed(HMouseButtons b) {
            return ButtonDown(b) && !ButtonWasDown(b);
        }
        public override bool ButtonReleased(HMouseButtons b) {
            return !ButtonDown(b) && ButtonWasDown(b);
        }

        public override void Trap() {
            // Traps the cursor to the whole client area; the overload converts the area's corner
            // to screen coordinates.
            this.Trap(new HRect(new Point(0,0),window.Size));
        }
        public override void Trap(HRect area) {
            // Only a Trap while untrapped saves the clip, so after a second Trap, Untrap still
            // restores the area from before the first.
            if (clip == untrapArea) untrapArea = SWCursor.Clip;
            // area arrives in client coordinates. Only its corner is moved to the screen; its size
            // is kept.
            area.Location = window.ClientToScreen(area.Location);
            SWCursor.Clip = clip = area;
        }
        public override void Untrap() {
            SWCursor.Clip = clip = untrapArea;
        }

        public override Point Location {
            get { return loc; }
            set {
                SWCursor.Position = window.Control.PointToScreen(value);
                // Setting loc and sloc together makes reads before the next Poll match the new
                // position.
                loc = value;
                sloc = window.Control.PointToScreen(value);
            }
        }
        public override Point ScreenLocation {
            get { return sloc; }
            set {
                SWCursor.Position = value;
                sloc = value;
                loc = window.Control.PointToClient(value);
            }
        }
        /// <summary>
        /// ms.X and ms.Y are the axis values DirectInput returned at the last Poll, not a position
        /// in the window.
        /// </summary>
        public override Point RelativePos {
            get { return new Point(ms.X, ms.Y); }
        }
        public override int RelativeWheelPos {
            get { return ms.Z; }
        }

        public override bool HideCursor {
            get { return hideCursor; }
            set { hideCursor = value; }
        }

        public override string DebugText {
            get {
                string ret = "";
                ret += this.GetType().Name + "\n";
                ret += "  position: " + Location + "\n";
                ret += "  state: " + ButtonDown(HMouseButtons.Left) + " "
                           + ButtonDown(HMouseButtons.Right) + " "
                           + ButtonDown(HMouseButtons.Middle) + "\n";
                return ret;
            }
        }

        private static int buttonsToIndex(HMouseButtons b) {
            switch (b) {
            case HMouseButtons.Left:    return 0;
            case HMouseButtons.Right:   return 1;
            case HMouseButtons.Middle:  return 2;
            // Only Left, Right and Middle map to the button bytes 0, 1 and 2. Any other value
            // throws.
            default: throw new HalflingException("Cannon convert button \""+b+"\" to an integer value.");
            }
        }
    }
}
