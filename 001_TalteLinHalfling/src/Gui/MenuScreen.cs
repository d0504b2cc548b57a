using System.Runtime.CompilerServices;
using System.Drawing;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Control;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Represents a screen in a menu.
	/// </summary>
	public class MenuScreen : IControlState {
		/// <summary>
		/// Controller of this menu screen.
		/// </summary>
		protected Controller con;
		/// <summary>
		/// Root frame of this menu screen.
		/// </summary>
		protected Frame root;

		/// <summary>
		/// Constructs a new menu screen.
		/// </summary>
		/// <param name="con">Controller to use for this menu screen.</param>
		/// <param name="rootSettings">GuiSettings to use to construct the root frame of this menu screen.</param>
		public MenuScreen (Controller con, GuiSettings rootSettings) {
			// set controller
			this.con = con;

			// create root frame
			root = new Frame (rootSettings);
			// The root covers the whole settings scale starting at the origin, and draws no frame
			// itself.
			root.Position = new RectF (new PointF (), rootSettings.Scale);
			root.DrawFlags = DrawFlags.None;
			root.DrawStatic = true;
		}

		/// <summary>
		/// Gets the CallSet of this menu screen.
		/// </summary>
		public virtual CallSet GetCallSet () {
			// Each call builds a fresh set bound to this screen's input and draw.
			CallSet calls = new CallSet ();
			
			// call input function of this menu screen
			calls.Input += new ControllerDelegate (input);
			// call draw function of this menu screen
			calls.Draw += new ControllerDelegate (draw);

			return calls;
		}

		/// <summary>
		/// Sets this menu screen as next control state of the controller.
		/// </summary>
		public virtual void Activate () {
			// This only hands the screen to the controller. Input and drawing start when the
			// controller uses its call set.
			con.SetControlState (this);
		}

		/// <summary>
		/// Adds a Gui.
		/// </summary>
		/// <param name="gui">Gui that should be added.</param>
		public virtual void AddGui (IGui gui) {
			root.AddChild (gui);
		}

		/// <summary>
		/// Gets the root frame of this menu screen.
		/// </summary>
		/// <value>Root frame of this menu screen.</value>
		public virtual Frame Root {
			get { return root; }
		}

		/// <summary>
		/// The input function of the menu screen.
		/// </summary>
		/// <param name="con">The calling controller.</param>
		protected virtual void input (Controller con) {
			// input all input elements of this menu screen
			root.Input ();
		}

		/// <summary>
		/// The draw function of the menu screen.
		/// </summary>
		/// <param name="con">The calling controller.</param>
		protected virtual void draw (Controller con) {
			// draw all input elements of this menu screen
			root.Draw ();
		}
	}
}
