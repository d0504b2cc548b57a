using System.Runtime.CompilerServices;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Represents a picture button element in a GUI.
	/// </summary>
	public class PictureButton : Button {
		/// <summary>
		/// Constructs a new PictureButton with the specified GuiSettings.
		/// </summary>
		/// <param name="gs">The GuiSettings that determines how this PictureButton is rendered (and more).</param>
		public PictureButton (GuiSettings gs) : base (gs) {
		}

		/// <summary>
		/// Gets or sets the picture array of this PictureButton.
		/// </summary>
		public virtual IPicture[] Picture {
			get { return picture; }
			set {
				// Exactly four pictures are needed. A null array throws NullReferenceException
				// before this check.
				if (value.Length != 4)
					throw new HalflingException (this, "The set array of pictures must have length 4.");
				picture = value;
			}
		}

		protected override void drawElements () {
			// Tiles, then picture, then text set the layering, with the text on top.
			drawTiles ();
			drawPicture ();
			drawText();
		}
	}
}
