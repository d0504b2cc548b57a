using TalteLin.Halfling.Geometry;

namespace TalteLin.Halfling.Gui {
	/// <summary>Handles received input events in some way.</summary>
	public delegate void ControlExDelegate(ControlEx control);

	/// <summary>
	/// Adds synchronized event accessors and raisers on top of Control; the invoke overrides are
	/// the hooks the base class calls to raise them.
	/// </summary>
	public class ControlEx: Control, IItem {
		// define events
		// overload event accessors to add synchronization
		public event ControlExDelegate BeforeInput {
			// Each accessor locks this so concurrent subscribe and unsubscribe calls do not lose a
			// handler while the delegate field is rebuilt.
			add {
				lock(this) {
					beforeInputEvent += value;
				}
			}
			remove {
				lock(this) {
					beforeInputEvent -= value;
				}
			}
		}

		#region AfterInput Definition
		public event ControlExDelegate AfterInput {
			add {
				lock(this) {
					afterInputEvent += value;
				}
			}
			remove {
				lock(this) {
					afterInputEvent -= value;
				}
			}
		}
		#endregion

		#region BeforeDraw Definition
		public event ControlExDelegate BeforeDraw {
			add {
				lock(this) {
					beforeDrawEvent += value;
				}
			}
			remove {
				lock(this) {
					beforeDrawEvent -= value;
				}
			}
		}
		#endregion

		#region AfterDraw Definition
		public event ControlExDelegate AfterDraw {
			add {
				lock(this) {
					afterDrawEvent += value;
				}
			}
			remove {
				lock(this) {
					afterDrawEvent -= value;
				}
			}
		}
		#endregion

		#region BeforeRecalculate Definition
		public event ControlExDelegate BeforeRecalculate {
			add {
				lock(this) {
					beforeRecalculateEvent += value;
				}
			}
			remove {
				lock(this) {
					beforeRecalculateEvent -= value;
				}
			}
		}
		#endregion

		#region ParentChanged Definition
		public event ControlExDelegate ParentChanged {
			add {
				lock(this) {
					parentChangedEvent += value;
				}
			}
			remove {
				lock(this) {
					parentChangedEvent -= value;
				}
			}
		}
		#endregion

		#region ParentListChanged Definition
		public event ControlExDelegate ParentListChanged {
			add {
				lock(this) {
					parentListChangedEvent += value;
				}
			}
			remove {
				lock(this) {
					parentListChangedEvent -= value;
				}
			}
		}
		#endregion

		#region MouseOver Definition
		public event ControlExDelegate MouseOver {
			add {
				lock(this) {
					mouseOverEvent += value;
				}
			}
			remove {
				lock(this) {
					mouseOverEvent -= value;
				}
			}
		}
		#endregion

		#region MouseNotOver Definition
		public event ControlExDelegate MouseNotOver {
			add {
				lock(this) {
					mouseNotOverEvent += value;
				}
			}
			remove {
				lock(this) {
					mouseNotOverEvent -= value;
				}
			}
		}
		#endregion

		#region MouseEnter Definition
		public event ControlExDelegate MouseEnter {
			add {
				lock(this) {
					mouseEnterEvent += value;
				}
			}
			remove {
				lock(this) {
					mouseEnterEvent -= value;
				}
			}
		}
		#endregion

		#region MouseLeave Definition
		public event ControlExDelegate MouseLeave {
			add {
				lock(this) {
					mouseLeaveEvent += value;
				}
			}
			remove {
				lock(this) {
					mouseLeaveEvent -= value;
				}
			}
		}
		#endregion

		#region MouseDown Definition
		public event ControlExDelegate MouseDown {
			add {
				lock(this) {
					mouseDownEvent += value;
				}
			}
			remove {
				lock(this) {
					mouseDownEvent -= value;
				}
			}
		}
		#endregion

		#region MouseClick Definition
		public event ControlExDelegate MouseClick {
			add {
				lock(this) {
					mouseClickEvent += value;
				}
			}
			remove {
				lock(this) {
					mouseClickEvent -= value;
				}
			}
		}
		#endregion

		// private member for events
		private ControlExDelegate beforeInputEvent;
		/// <summary>
		/// Backing fields for the events above; null means no handler, and each raiser checks for
		/// that before calling.
		/// </summary>
		private ControlExDelegate afterInputEvent;
		private ControlExDelegate beforeDrawEvent;
		private ControlExDelegate afterDrawEvent;
		private ControlExDelegate beforeRecalculateEvent;
		private ControlExDelegate parentChangedEvent;
		private ControlExDelegate parentListChangedEvent;
		private ControlExDelegate mouseOverEvent;
		private ControlExDelegate mouseEnterEvent;
		private ControlExDelegate mouseNotOverEvent;
		private ControlExDelegate mouseLeaveEvent;
		private ControlExDelegate mouseDownEvent;
		private ControlExDelegate mouseClickEvent;

		public ControlEx(GuiSettings gs): base(gs) {
		}

		/// <summary>Raise control over its parent</summary>
		public virtual void Raise() {
			// Only a Frame parent knows how to reorder children, so other parents leave the
			// control where it is.
			if(parent != null && parent is Frame) {
				((Frame)parent).RaiseChild(this);
			}
			// A control can sit in a parent frame and a parent list at once, so both are reordered
			// when present.
			if(parentList != null && parentList is ListBox) {
				((ListBox)parentList).RaiseItem(this);
			}
		}

		/// <summary>Lower control under its parent</summary>
		public virtual void Lower() {
			if(parent != null && parent is Frame) {
				((Frame)parent).LowerChild(this);
			}
			if(parentList != null && parentList is ListBox) {
				((ListBox)parentList).LowerItem(this);
			}
		}

		/// <summary>Select control in non cyclic list</summary>
		public virtual void Select() {
			// Without a parent list there is nothing to record selection in, so the call does
			// nothing here.
			if(parentList != null) {
				parentList.SelectItem(this);
			}
		}

		/// <summary>Deselect control in non cyclic list</summary>
		public virtual void Deselect() {
			if(parentList != null) {
				parentList.DeselectItem(this);
			}
		}

		/// <summary>Gets the underlying GuiSettings.</summary>
		public virtual GuiSettings GuiSettings {
			get {
				return gs;
			}
			set {
				gs = value;
			}
		}

		/// <summary>Gets or sets the parent list.</summary>
		/// <value>Parent list.</value>
		public virtual IList ParentList {
			// Changing the list forces a layout pass before ParentListChanged handlers run.
			set {
				parentList = value;
				needCalc = true;
				invokeParentListChanged();
			}
			get {
				return parentList;
			}
		}

		/// <summary>Gets or sets the relative outer position.</summary>
		/// <value>Relative outer position.</value>
		public virtual RectF Position {
			get {
				return pos;
			}
			set {
				pos = value;
				needCalc = true;
			}
		}

		/// <summary>Gets or sets the absolute outer position.</summary>
		/// <value>Absolute outer position.</value>
		public virtual Rect AbsolutePosition {
			// Reading the position triggers a pending recalculation first, so the value is never
			// stale.
			get {
				if(needCalc) {
					Calc();
				}
				return absOuterPos;
			}
			// Setting an absolute position switches the control to absolute coordinates and stores
			// it relative to the parent's client area. For example, value.X 150 with a parent
			// client left of 100 stores pos.X as 50.
			set {
				useAbsoluteCoordinates = true;
				if(parent != null) {
					pos.X = value.X - parent.ClientPosition.Left;
					pos.Y = value.Y - parent.ClientPosition.Top;
					pos.Width = value.Width;
					pos.Height = value.Height;
				} else {
					pos = value;
				}
				needCalc = true;
			}
		}

		/// <summary>Gets the absolute client position.</summary>
		/// <value>Absolute client position.</value>
		public virtual Rect ClientPosition {
			// Like AbsolutePosition, this recalculates lazily when needCalc is set.
			get {
				if(needCalc) {
					Calc();
				}
				return clientPos;
			}
		}

		/// <summary>Gets or sets a value indicating whether to use absolute or parent-releative coordinates.</summary>
		/// <value><c>true</c> if use absolute coordinates; otherwise, <c>false</c>.</value>
		public virtual bool UseAbsoluteCoordinates {
			set {
				useAbsoluteCoordinates = value;
				needCalc = true;
			}
			get {
				return useAbsoluteCoordinates;
			}
		}

		/// <summary>Gets or sets a value indicating whether to use absolute or relative border size.</summary>
		/// <value><c>true</c> if use absolute border size; otherwise, <c>false</c>.</value>
		public virtual bool UseAbsoluteBorderSize {
			set {
				useAbsoluteBorderSize = value;
				needCalc = true;
			}
			get {
				return useAbsoluteBorderSize;
			}
		}

		/// <summary>Gets the current internal state.</summary>
		/// <value>Current internal state.</value>
		public virtual State State {
			get {
				return state;
			}
		}

		/// <summary>Gets the last internal state.</summary>
		/// <value>Internal state last frame.</value>
		public virtual State LastState {
			get {
				return lastState;
			}
		}

		/// <summary>Gets or sets the draw flags.</summary>
		/// <value>Draw flags.</value>
		public virtual DrawFlags DrawFlags {
			// Draw flags can change the layout, so setting them schedules a recalculation, unlike
			// Mode or DrawStatic.
			set {
				drawFlags = value;
				needCalc = true;
			}
			get {
				return drawFlags;
			}
		}

		/// <summary>Gets or sets the control mode.</summary>
		/// <value>Control mode.</value>
		public virtual Mode Mode {
			set {
				mode = value;
			}
			get {
				return mode;
			}
		}

		/// <summary>Gets or sets a value indicating whether to redraw the control swavely.</summary>
		/// <value><c>true</c> if redraw statically; otherwise, <c>false</c>.</value>
		public virtual bool DrawStatic {
			set {
				drawStatic = value;
			}
			get {
				return drawStatic;
			}
		}

		/// <summary>Gets or sets a value indicating whether to process mouse and keyboard input.</summary>
		/// <value><c>true</c> if input is transparent; otherwise, <c>false</c>.</value>
		public virtual bool InputTransparent {
			set {
				inputTransparent = value;
			}
			get {
				return inputTransparent;
			}
		}

		/// <summary>Gets if the control is selected.</summary>
		/// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
		public virtual bool Selected {
			set {
				if(value) {
					Select();
				} else {
					Deselect();
				}
			}
			// Without a parent list this always reads false; SelectableItem overrides it to keep
			// its own flag.
			get {
				return parentList != null && parentList.ItemIsSelected(this);
			}
		}

		/// <summary>
		/// Each raiser passes this control as the sender and does nothing when no handler is
		/// attached.
		/// </summary>
		protected override void invokeBeforeInput() {
			if(beforeInputEvent != null) {
				beforeInputEvent(this);
			}
		}

		protected override void invokeAfterInput() {
			if(afterInputEvent != null) {
				afterInputEvent(this);
			}
		}

		protected override void invokeBeforeDraw() {
			if(beforeDrawEvent != null) {
				beforeDrawEvent(this);
			}
		}

		protected override void invokeAfterDraw() {
			if(afterDrawEvent != null) {
				afterDrawEvent(this);
			}
		}

		protected override void invokeBeforeRecalculate() {
			if(beforeRecalculateEvent != null) {
				beforeRecalculateEvent(this);
			}
		}

		protected override void invokeParentChanged() {
			if(parentChangedEvent != null) {
				parentChangedEvent(this);
			}
		}

		protected override void invokeParentListChanged() {
			if(parentListChangedEvent != null) {
				parentListChangedEvent(this);
			}
		}

		protected override void invokeMouseOver() {
			if(mouseOverEvent != null) {
				mouseOverEvent(this);
			}
		}

		protected override void invokeMouseNotOver() {
			if(mouseNotOverEvent != null) {
				mouseNotOverEvent(this);
			}
		}

		protected override void invokeMouseEnter() {
			if(mouseEnterEvent != null) {
				mouseEnterEvent(this);
			}
		}

		protected override void invokeMouseLeave() {
			if(mouseLeaveEvent != null) {
				mouseLeaveEvent(this);
			}
		}

		protected override void invokeMouseDown() {
			if(mouseDownEvent != null) {
				mouseDownEvent(this);
			}
		}

		protected override void invokeMouseClick() {
			if(mouseClickEvent != null) {
				mouseClickEvent(this);
			}
		}
	}
}
