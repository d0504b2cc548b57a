using System.Runtime.CompilerServices;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Represents an item that refers to a specific screen mode.
	/// </summary>
	public class ModeItem : ListItem {
		/// <summary>
		/// The screen mode to which this item refers to.
		/// </summary>
		protected ScreenMode screenMode;

		/// <summary>
		/// Constructs a new ModeItem.
		/// </summary>
		/// <param name="gs">The GuiSettings that will be used for this ModeItem.</param>
		/// <param name="screenMode">The screen mode to which this item refers to.</param>
		public ModeItem (GuiSettings gs, ScreenMode screenMode) : base (gs) {
			this.screenMode = screenMode;
			// The label is set once from the mode's ToString and is not updated later.
			this.Text = screenMode.ToString ();
		}

		/// <summary>
		/// Gets the screen mode to which this item refers to.
		/// </summary>
		/// <value>The screen mode to which this item refers to.</value>
		public ScreenMode ScreenMode {
			get { return screenMode; }
		}

		/// <summary>
		/// Generates an array of mode items from the screen modes of a display.
		/// </summary>
		/// <param name="gs">The GuiSettings that will be used for the new ModeItems.</param>
		/// <param name="dis">The display where the modes should be fetched.</param>
		/// <returns>An array of ModeItems representing the screen modes of the passed display.</returns>
		public static ModeItem[] GenerateModeItems (GuiSettings gs, Display dis) {
			// There is one item per display mode, in the display's order. An empty mode list gives
			// an empty array.
			ModeItem[] items = new ModeItem[dis.ScreenModes.Length];

			for (int i = 0; i < dis.ScreenModes.Length; ++i)
				items[i] = new ModeItem (gs, dis.ScreenModes[i]);

			return items;
		}
	}
}
