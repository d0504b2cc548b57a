using System.Drawing;

namespace TalteLin.Halfling.Gui {
	/// <summary>Shows the color selected in its target listbox.</summary>
	public class ColorListDropper: ListDropper {
		/// <summary>Constructor, creates new ColorListDropper.</summary>
		public ColorListDropper(GuiSettings gs): base(gs) {
		}

		/// <summary>Gets or sets the target listbox of ColorItems to display.</summary>
		/// <value>Target listbox of ColorItems to display.</value>
		public override ListBox TargetListBox {
			set {
				base.TargetListBox = value;
				// The button background takes the selected color as soon as the list is attached.
				setColor(getItemColor());
			}
			get {
				return base.TargetListBox;
			}
		}

		// helper methods
		protected virtual Color getItemColor() {
			if(listBox != null) {
				IItem[] values = listBox.SelectedItems;

				if(values.Length > 0 && values[0] is ColorItem) {
					return ((ColorItem)values[0]).Color;
				} else {
					// Transparent stands for no selection or a non-color item.
					return Color.Transparent;
				}
			} else {
				return Color.Transparent;
			}
		}

		/// <summary>
		/// Runs the base handling first, then recolors the button to match the new selection.
		/// </summary>
		protected override void onListBoxItemSelected(ListBox lb) {
			base.onListBoxItemSelected(lb);
			setColor(getItemColor());
		}

		protected virtual void setColor(Color col) {
			if(listBox != null) {
				foreach(Text.TextRenderer tr in this.tr) {
					tr.BackColor = col;
				}
			}
		}
	}
}
