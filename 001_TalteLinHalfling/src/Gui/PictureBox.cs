using System.Runtime.CompilerServices;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Represents a picture box element in a GUI.
	/// </summary>
	public class PictureBox : ControlEx {
		/// <summary>
		/// Constructs a new PictureBox with the specified GuiSettings.
		/// </summary>
		/// <param name="gs">The GuiSettings that determines how this PictureBox is rendered (and more).</param>
		public PictureBox (GuiSettings gs) : base (gs) {
			// Only the picture is drawn, with no frame tiles. Input passes through to the elements
			// beneath.
			drawFlags = DrawFlags.None;
			drawStatic = true;
			inputTransparent = true;
		}

		/// <summary>
		/// Gets or sets the picture of this PictureBox.
		/// </summary>
		public virtual IPicture Picture {
			// Only the first picture slot is used.
			get { return picture[0]; }
			set { picture[0] = value; }
		}

		protected override void drawElements () {
			base.drawElements ();

			drawPicture ();
		}

		protected override void drawPicture () {
			gs.Renderer.DrawQuad (clientPos, picture[0]);
		}
	}
}
