using System;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Text;

namespace TalteLin.Halfling.Gui {

	/// <summary>Handles the button's event.</summary>
	/// <param name="button">Pressed button.</param>
	public delegate void ButtonDelegate(Button button);

	/// <summary>Sends out notices when the user clicks his/her mouse within it.</summary>
	public class Button: ControlEx {
		// event overloaded for sync
		public event ButtonDelegate Clicked {
			add {
				lock(this) {
					clickedEvent += value;
				}
			}
			remove {
				lock(this) {
					clickedEvent -= value;
				}
			}
		}

		/// <summary>
		/// A null or empty combo means the button has no hotkey; inputStateChange checks both.
		/// </summary>
		private ButtonDelegate clickedEvent; // event member
		protected Key[] hotKeyCombo = null;
		protected bool autoShrink = false;

		/// <summary>Constructor, creates new Button.</summary>
		public Button(GuiSettings gs): base(gs) {
			// initial call
			createTextRenderers();

			// add click handler
			this.MouseClick += new ControlExDelegate(onClick);
			// Plays the mouse-over sound when the pointer enters, not on every frame it stays over
			// the button.
			this.MouseEnter += new ControlExDelegate(onMouseOver);
		}

		/// <summary>Gets or sets the text.</summary>
		/// <value>Text.</value>
		public virtual string Text {
			set {
				// Index 0 to 3 covers the four text renderers, one per state; all of them get the
				// same text so any state shows it, and the getter reads only the first.
				for(int i = 0; i < 4; ++i) {
					tr[i].Text = value;
				}
			}
			get {
				return tr[0].Text;
			}
		}

		/// <summary>Gets or sets the hotkey combon array to use.</summary>
		/// <value>Hotkey combon array to use.</value>
		public virtual Key[] HotkeyCombo {
			set {
				hotKeyCombo = value;
			}
			get {
				return hotKeyCombo;
			}
		}

		/// <summary>Sets the hotkey to use.</summary>
		/// <value>Hotkey to use.</value>
		public virtual Key Hotkey {
			set {
				// Key.Unknown clears the hotkey rather than binding it.
				if(value == Key.Unknown) {
					hotKeyCombo = null;
				} else {
					hotKeyCombo = new Key[1] { value };
				}
			}
		}

		/// <summary>Gets or sets a value indicating whether to send holdable events.</summary>
		/// <value><c>true</c> if holdable; otherwise, <c>false</c>.</value>
		public virtual bool Holdable {
			set {
				holdable = value;
			}
			get {
				return holdable;
			}
		}

		/// <summary>Gets or sets a value indication wheter to autoshrink the button to fit the text.</summary>
		/// <value><c>true</c> if autoshrink on; otherwise, <c>false</c>.</value>
		public virtual bool AutoShrink {
			set {
				autoShrink = value;
				needCalc = true;
			}
			get {
				return autoShrink;
			}
		}

		/// <summary>Gets a value indicating whether the button was clicked in the last frame; false, otherwise.</summary>
		/// <value><c>true</c> if button clicked; otherwise, <c>false</c>.</value>
		public virtual bool WasClicked {
			get {
				// True for one frame: the button was down last frame and the mouse is now over it
				// without being held.
				return state == State.Over && lastState == State.Down;
			}
		}

		// internal helper methods
		protected override void drawElements() {
			base.drawElements();

			drawText();
		}

		protected override void inputStateChange() {
			// Hotkeys apply only to an active, enabled button whose parent is not disabled;
			// otherwise normal mouse handling runs.
			if(mode == Mode.Active && lastState != State.Disabled && (parent == null || parent.InheritableState != State.Disabled) && hotKeyCombo != null && hotKeyCombo.Length > 0) {
				if(holdable == true) {
					if(gs.Keyboard.KeysDown(hotKeyCombo)) {
						// While a holdable hotkey is held, the ticker paces repeated clicks
						// instead of firing every frame.
						if(ticker.Tick()) {
							state = State.Down;
							onClick(this);
							// Reacted is raised only when the mouse is also over the button, even
							// though the hotkey did the pressing.
							if(absOuterPos.Contains(gs.Mouse.Location)) {
								invokeReacted();
							}
						}
					} else {
						base.inputStateChange();
					}
				} else {
					// A non-holdable hotkey presses on key-down and clicks once on release,
					// matching a mouse click.
					if(gs.Keyboard.KeysDown(hotKeyCombo)) {
						state = State.Down;
						if(absOuterPos.Contains(gs.Mouse.Location)) {
							invokeReacted();
						}
					} else if(gs.Keyboard.KeysReleased(hotKeyCombo)) {
						onClick(this);
						state = State.None;
						base.inputStateChange();
					} else {
						base.inputStateChange();
					}
				}
			} else {
				base.inputStateChange();
			}

			// set cursor if need be
			if(gs.CursorManager != null && gs.ButtonMouseOverCursor != null && absOuterPos.Contains(gs.Mouse.Location) && (state == State.Over || state == State.Down)) {
				setCursor(gs.ButtonMouseOverCursor);
			}
		}

		protected override void calcPositions() {
			base.calcPositions();

			// Text is laid out before shrinking because shrinking uses the first renderer's text
			// bounds.
			calcTextPos();
			if(autoShrink) {
				shrink(tr[0].BoundingRect.ToRect());
			}
		}

		/// <summary>Invoked by default when the button is Clicked.</summary>
		/// <param name="control">pressed button.</param>
		protected virtual void onClick(ControlEx control) {
			// The click sound plays before Clicked handlers run.
			gs.Squawker.PlaySound(gs.ButtonClickSound);
			invokeClicked();
		}

		protected virtual void onMouseOver(ControlEx control) {
			gs.Squawker.PlaySound(gs.ButtonMouseOverSound);
		}

		protected virtual void invokeClicked() {
			if(clickedEvent != null) {
				clickedEvent(this);
			}
		}
	}
}
