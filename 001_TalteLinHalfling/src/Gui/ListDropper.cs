using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {

	/// <summary>Drops down a ListBox to display a selection.</summary>
	public class ListDropper: Button {
		/// <summary>
		/// Listens for the target list box's selection and draw events while it is set.
		/// </summary>
		protected ListBox listBox = null;
		protected IGui background = null; // drawn behind listbox, useful for coloring etc

		/// <summary>Constructor, creates new ListDropper.</summary>
		public ListDropper(GuiSettings gs): base(gs) {
			// clicked handler used to show or hide list when clicked
			this.Clicked += new ButtonDelegate(onClick);
		}

		/// <summary>Gets or sets the target list box to show and hide.</summary>
		/// <value>Target list box to show and hide.</value>
		public virtual ListBox TargetListBox {
			set {
				// Handlers are detached from the old list first so it no longer closes or redraws
				// this dropper.
				if(listBox != null) {
					listBox.SelectionChanged -= new ListBoxDelegate(onListBoxItemSelected);
					listBox.BeforeDraw -= new ControlExDelegate(onListBoxBeforeDraw);
				}
				listBox = value;
				if(listBox != null) {
					// A newly attached list starts hidden until the dropper is clicked.
					listBox.Mode = Mode.Invisible;
					listBox.SelectionChanged += new ListBoxDelegate(onListBoxItemSelected);
					listBox.BeforeDraw += new ControlExDelegate(onListBoxBeforeDraw);
				}
				needCalc = true;
			}
			get {
				return listBox;
			}
		}

		/// <summary>Gets or sets an optional background to draw behind the target listbox.</summary>
		/// <value>Optional background to draw behind target listbox.</value>
		public virtual IGui Background {
			set {
				background = value;
			}
			get {
				return background;
			}
		}

		/// <summary>Gets or sets a value indicating whether to show the target list box.</summary>
		/// <value><c>true</c> if showing; otherwise, <c>false</c>.</value>
		public virtual bool Show {
			set {
				if(listBox != null) {
					if(value == true) {
						listBox.Mode = Mode.Active;
					} else {
						listBox.Mode = Mode.Invisible;
					}
				}
			}
			get {
				if(listBox != null && listBox.Mode != Mode.Invisible) {
					return true;
				} else {
					return false;
				}
			}
		}

		// helper methods
		protected override void inputElements() {
			base.inputElements();

			if(listBox != null) {
				// Raised every input pass so the dropped list stays above its siblings.
				listBox.Raise();
			}

			autoHideListBox();
		}

		/// <summary>Determines whether the listbox should stay displayed or hide itself.</summary>
		protected virtual void autoHideListBox() {
			// A left press outside both the button and the list closes it, as with a usual
			// drop-down.
			if(listBox != null && gs.Mouse.ButtonPressed(MouseButton.Left) && !absOuterPos.Contains(gs.Mouse.Location) && !listBox.AbsolutePosition.Contains(gs.Mouse.Location)) {
				Show = false;
			}
		}

		protected override void drawElements() {
			base.drawElements();

			drawShowHideButton();
		}

		protected virtual void drawShowHideButton() {
			if(Show) {
				// The show or hide arrow fills the square the client area leaves on the right.
				gs.Renderer.DrawQuad(new RectF(clientPos.Right, clientPos.Top, absInnerPos.Right - clientPos.Right, clientPos.Height), 0.0f, 0.0f, 0.0f, (Angle)0.0f, new PointF(0.5f, 0.5f), gs.ListDropperButtonHidePicture[stateIndex].Color, gs.ListDropperButtonHidePicture[stateIndex].Image, gs.ListDropperButtonHidePicture[stateIndex].Source);
			} else {
				gs.Renderer.DrawQuad(new RectF(clientPos.Right, clientPos.Top, absInnerPos.Right - clientPos.Right, clientPos.Height), 0.0f, 0.0f, 0.0f, (Angle)0.0f, new PointF(0.5f, 0.5f), gs.ListDropperButtonShowPicture[stateIndex].Color, gs.ListDropperButtonShowPicture[stateIndex].Image, gs.ListDropperButtonShowPicture[stateIndex].Source);
			}
		}

		protected override void calcElements() {
			base.calcElements();

			calcListBox();

			// Text is refreshed every layout pass so it follows the current selection.
			this.Text = getItemText();
		}

		protected override void calcClientPos() {
			clientPos = absInnerPos;
			// A square as wide as the inner height is kept at the right for the arrow.
			clientPos.Right = absInnerPos.Right - absInnerPos.Height;
		}

		protected virtual void calcListBox() {
			if(listBox != null) {
				Rect calcPos = new Rect();

				calcPos.Left   = absOuterPos.Left;
				calcPos.Right  = absOuterPos.Right;
				calcPos.Top    = absOuterPos.Bottom;
				// The list runs from the button's bottom edge to the bottom of the screen, as wide
				// as the button.
				calcPos.Bottom = gs.Renderer.Display.ScreenSize.Height;
				listBox.AbsolutePosition = calcPos;
			}
		}

		/// <summary>Gets the string to display as the button's text.</summary>
		/// <returns>String to display as button's text.</returns>
		protected virtual string getItemText() {
			if(listBox != null) {
				IItem[] values = listBox.SelectedItems;

				// Only the first selected item is shown, and only when it is a Button that has
				// text.
				if(values.Length > 0 && values[0] is Button) {
					return ((Button)values[0]).Text;
				} else {
					return "";
				}
			} else {
				return "";
			}
		}

		/// <summary>Invoked when clicked, toggles visiblity of list box.</summary>
		/// <param name="button">Clicked button.</param>
		protected virtual void onClick(Button button) {
			Show = !Show;
			if(listBox != null && listBox.SelectedItems.Length > 0) {
				// Centres the list on the current selection so it is visible when it opens.
				listBox.CenterOnItem(listBox.SelectedItems[0]);
			}
		}

		protected virtual void onListBoxItemSelected(ListBox lb) {
			// Stepping through items with the list's next and previous hotkeys keeps it open; any
			// other selection closes it.
			if((lb.NextItemHotkeyCombo == null || !lb.GuiSettings.Keyboard.KeysDown(lb.NextItemHotkeyCombo)) && (lb.PrevItemHotkeyCombo == null || !lb.GuiSettings.Keyboard.KeysDown(lb.PrevItemHotkeyCombo))) {
				Show = false;
			}
			this.Text = getItemText();
		}

		protected virtual void onListBoxBeforeDraw(ControlEx control) {
			if(background != null) {
				gs.Renderer.PushState();
				// The background is clipped to the list box and the renderer state is restored
				// afterwards.
				gs.Renderer.State.IntersectClippers(listBox.AbsolutePosition);
				background.Draw();
				gs.Renderer.PopState();
			}
		}
	}
}
