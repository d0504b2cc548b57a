/*
 * Wraps caller-supplied handlers as an IGui element. Input, Draw and Calc each forward to the
 * matching event, and Input raises Reacted only when an OnInput handler returns true. Adding and
 * removing handlers locks on the instance, but raising events does not lock. Parent is accepted
 * and discarded, so the delegator keeps no parent link.
 */
namespace TalteLin.Halfling.Gui {
	/// <summary>Delgator calls custom event handlers when it recives input.</summary>
	public delegate void DelegatorDelegate(Delegator control);
	/// <summary>
	/// The return value tells Input whether to raise Reacted.
	/// </summary>
	public delegate bool DelegatorRetboolDelegate(Delegator control);

	/// <summary>Delegator calls custom event handlers when it recives input.</summary>
	public class Delegator: IGui {
		// overload event accessors for synchronization
		public event GuiDelegate Reacted {
			add {
				lock(this) {
					reactedEvent += value;
				}
			}
			remove {
				lock(this) {
					reactedEvent -= value;
				}
			}
		}

		public event DelegatorRetboolDelegate OnInput {
			add {
				lock(this) {
					onInputEvent += value;
				}
			}
			remove {
				lock(this) {
					onInputEvent -= value;
				}
			}
		}

		public event DelegatorDelegate OnDraw {
			add {
				lock(this) {
					onDrawEvent += value;
				}
			}
			remove {
				lock(this) {
					onDrawEvent -= value;
				}
			}
		}

		public event DelegatorDelegate OnCalc {
			add {
				lock(this) {
					onCalcEvent += value;
				}
			}
			remove {
				lock(this) {
					onCalcEvent -= value;
				}
			}
		}

		private GuiDelegate reactedEvent; // private events
		private DelegatorRetboolDelegate onInputEvent;
		private DelegatorDelegate onDrawEvent;
		private DelegatorDelegate onCalcEvent;

		/// <summary>Constructor, creates a new Delegator.</summary>
		public Delegator() {
		}

		// interface methods
		public void Input() {
			// Reacted fires after OnInput, within the same call.
			if(invokeOnInput()) {
				invokeReacted();
			}
		}

		public void Draw() {
			invokeOnDraw();
		}

		public void Calc() {
			invokeOnCalc();
		}

		public IParent Parent {
			// The setter ignores the value.
			set {
			}
		}

		// helper methods
		protected virtual void invokeReacted() {
			if(reactedEvent != null) {
				reactedEvent(this);
			}
		}

		protected virtual bool invokeOnInput() {
			// False when no handler is attached; with several handlers, only the last one's return
			// value counts, as with any multicast delegate.
			return (onInputEvent != null && onInputEvent(this) == true ? true : false);
		}

		protected virtual void invokeOnDraw() {
			if(onDrawEvent != null) {
				onDrawEvent(this);
			}
		}

		protected virtual void invokeOnCalc() {
			if(onCalcEvent != null) {
				onCalcEvent(this);
			}
		}
	}
}
