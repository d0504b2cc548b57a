using System.Drawing;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Input {
	/// <summary>State of mouse input.</summary>
	public abstract class Mouse {
		/// <summary>Collects input from the mouse.</summary>
		public abstract void Poll();

		#region ButtonDown, ButtonWasDown, ButtonPressed, ButtonReleased
		/// <summary>Checks if the button is down.</summary>
		public abstract bool ButtonDown(MouseButton b);

		/// <summary>Checks if the button was down.</summary>
		public abstract bool ButtonWasDown(MouseButton b);

		/// <summary>Checks if the button was pressed.</summary>
		public abstract bool ButtonPressed(MouseButton b);

		/// <summary>Checks if the button was released.</summary>
		public abstract bool ButtonReleased(MouseButton b);
		#endregion

		#region Properties
		/// <summary>The position of the mouse relative to the window.</summary>
		public abstract Point Location{get;set;}

		/// <summary>The position of the mouse relative to the screen.</summary>
		public abstract Point ScreenLocation{get;set;}

		/// <summary>The change of Location between the last Poll and the most
		/// recent poll.</summary>
		public abstract Point RelativePos{get;}
		/// <summary>The change of RelativeWheelPos between the last Poll and the
		/// most recent Poll.</summary>
		public abstract int RelativeWheelPos{get;}

		/// <summary>Whether to display the cursor or not.</summary>
		public abstract bool HideCursor{get;set;}
		#endregion

		#region Trap, Untrap
		/// <summary>
		/// Lock the mouse into an indeterminite area around its current position.
		/// </summary>
		public abstract void Trap();

		/// <summary>
		/// Lock the mouse into a specific area.
		/// </summary>
		public abstract void Trap(Rect area);

		/// <summary>Make the mouse free to move around the screen.</summary>
		public abstract void Untrap();
		#endregion

		/// <summary>Text displaying the current state of the mouse.</summary>
		public abstract string DebugText { get; }
	}
}
