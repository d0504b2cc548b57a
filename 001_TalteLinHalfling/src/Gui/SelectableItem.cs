/*
 * Adds selection tracking to a button. A click selects the item, or deselects it when Deselectable
 * is set and it is already selected. The local selected flag is refreshed from the parent list at
 * the start of each input pass, and Selected reads the list whenever one exists.
 */
namespace TalteLin.Halfling.Gui {
	/// <summary>Provides a common base for anything that might be selectable.</summary>
	public abstract class SelectableItem: Button {
		protected bool deselectable = false;
		protected bool selected = false;

		public SelectableItem(GuiSettings gs): base(gs) {
			Clicked += new ButtonDelegate(onClicked);
		}

		public override void Select() { // select/deselect event overloads
			base.Select();

			// Set after the list call, so the flag becomes true even when there is no parent list.
			selected = true;
		}

		public override void Deselect() {
			base.Deselect();

			selected = false;
		}

		// helper methods
		public override bool Selected {
			set {
				base.Selected = value;
			}
			get {
				if(parentList != null) {
					return parentList.ItemIsSelected(this);
				} else {
					return selected;
				}
			}
		}

		public bool Deselectable {
			set {
				deselectable = value;
			}
			get {
				return deselectable;
			}
		}

		protected override void inputElements() {
			inputSelected();

			base.inputElements();
		}

		protected virtual void inputSelected() {
			if(parentList != null) {
				selected = parentList.ItemIsSelected(this);
			}
		}

		/// <summary>Invoked when clicked.</summary>
		/// <param name="button">Button that was pressed.</param>
		protected virtual void onClicked(Button button) {
			if(deselectable && selected == true) {
				Deselect();
			} else {
				Select();
			}
		}
	}
}
