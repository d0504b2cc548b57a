namespace TalteLin.Halfling.Gui {
	/// <summary>Can be selected and clicked. Behaves exactly like a normal button, but with a different texture when selected.</summary>
	public class ListItem: SelectableItem {
		/// <summary>Constructor, creates a new ListItem.</summary>
		public ListItem(GuiSettings gs): base(gs) {
		}

		// helper methods
		protected override void drawTiles() {
			// Picks a tile set by selection and disabled state: 0 normal, 1 selected and disabled,
			// 2 selected, 3 disabled.
			int savedStateIndex;

			// save index
			savedStateIndex = stateIndex;

			// calculate index
			if(selected == true) {
				if(state == State.Disabled) {
					stateIndex = 1;
				} else {
					stateIndex = 2;
				}
			} else {
				if(state == State.Disabled) {
					stateIndex = 3;
				} else {
					stateIndex = 0;
				}
			}

			// draw with custom index
			base.drawTiles();

			// restore index
			stateIndex = savedStateIndex;
		}
	}
}
