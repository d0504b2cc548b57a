using System;
using System.Collections;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Represents a frame of GUIs. A frame can hold other GUI objects as children, and freely draw them around,
	/// as well as validate their calculation and input.
	/// A frame is also the base for controls that have GUI sub-controls, which there are many of.
	/// </summary>
	public class Frame : ControlEx, IParent, IEnumerable {

		#region Members

		/// <summary>
		/// Child list in stacking order: index 0 is the bottom and is drawn first, the last index
		/// is the top and gets input first.
		/// </summary>
		protected ArrayList guis = new ArrayList();
		protected Mode childrenMode = Mode.Active;
		/// <summary>
		/// Reset at the start of every input pass and set by any child's Reacted event, so it only
		/// reflects the current pass.
		/// </summary>
		protected bool childReacted = false;

		#endregion
		#region Properties

		/// <summary>
		/// The state a frame can report. Frames can contain children, and they want to have control of respective mouse state processing.
		/// Only if no child or itself has gotten reacted (MouseDown, MouseUp, MouseClick, MouseWheel, etc.), does it return its own state.
		/// </summary>
		public virtual State InheritableState {
			get {
				// Hidden or disabled children make the frame report Disabled, so children
				// consulting their parent cannot react.
				if (childrenMode != Mode.Active) return State.Disabled;
				// The frame's own state passes to children only while the mouse is over the client
				// area and no child has claimed the input this pass.
				if (clientPos.Contains(gs.Mouse.Location) && !childReacted) return this.state;
				else if (this.state == State.Disabled) return State.Disabled;
				return State.None;
			}
		}

		/// <summary>The indexer of the frame. Returns the child at the specificed index.</summary>
		public virtual IGui this[int i] {
			get { return GetChildAtIndex(i); }
		}
		/// <summary>
		/// Returns the number of (first-order) child GUI objects this container holds.
		/// </summary>
		public virtual int NumChildren {
			get { return guis.Count; }
		}
		/// <summary>
		/// Returns true if any of the frame's children have reacted, and the frame has not. Basically, if the mouse would have influence over
		/// this frame, but a child was directly responding to its state, this will be true. Use for solving nested conflicts.
		/// </summary>
		public virtual bool ChildReacted {
			get { return childReacted; }
		}
		/// <summary>
		/// The mode the children labor under. When this is in Hidden mode, the children are not drawn or calculated, but still exist.
		/// When the mode is Disabled, the children are drawn, but cannot be interacted with. If it is active, normal, acceptable behavior follows.
		/// </summary>
		public virtual Mode ChildrenMode {
			get { return childrenMode; }
			// The frame is recalculated so children shown again are laid out for where it is now.
			set { childrenMode = value; needCalc = true; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Creates a frame with the given settings. The frame will inherit properties from the manager the GuiSettings refer to.
		/// </summary>
		/// <param name="gs">The settings to use.</param>
		public Frame(GuiSettings gs) : base(gs) {
		}

		/// <summary>
		/// Adds a child to the frame. Sets the child's parent to this, and then adds it on the top of the graphical stack.
		/// </summary>
		/// <param name="gui">The child GUI to add.</param>
		public virtual void AddChild(IGui gui) {
			// Duplicates are rejected because a second entry would subscribe onChildReacted twice
			// and be drawn and input twice.
			if (guis.Contains(gui)) {
				throw new HalflingException(this, "Frame already contains the Gui.");
			}
			guis.Add(gui);
			// The parent is set before the Reacted subscription and the GuiAdded event, so
			// handlers already see the child attached.
			gui.Parent = this;
			gui.Reacted += new GuiDelegate(onChildReacted);
			invokeGuiAdded();
		}

		/// <summary>
		/// Adds multiple children to the frame. All of them are placed upon on the top of the graphical stack, in the same order as they appeared in.
		/// </summary>
		/// <param name="guis">Comma-delimited list of children to add.</param>
		public virtual void AddChildren(params IGui[] guis) {
			foreach (IGui gui in guis) {
				AddChild(gui);
			}
		}

		/// <summary>
		/// Removes the given child GUI from the frame. Sets its parent to null.
		/// </summary>
		/// <param name="gui">The child to remove.</param>
		public virtual void RemoveChild(IGui gui) {
			if (!guis.Contains(gui)) {
				throw new HalflingException(this, "Frame does not contain the Gui.");
			}
			// The inverse of AddChild; a new delegate on the same target and method still
			// unsubscribes the one added there.
			gui.Parent = null;
			gui.Reacted -= new GuiDelegate(onChildReacted);
			guis.Remove(gui);
			invokeGuiRemoved();
		}

		/// <summary>
		/// Removes multiple children from the frame.
		/// </summary>
		/// <param name="guis">Comma-delimited list of children to remove.</param>
		public virtual void RemoveChildren(params IGui[] guis) {
			foreach (IGui gui in guis) {
				RemoveChild(gui);
			}
		}

		/// <summary>
		/// Removes all children from the frame.
		/// </summary>
		public virtual void RemoveAll() {
			// Always takes index 0, because RemoveChild shrinks the list; a forward index loop
			// would skip every second child.
			while (guis.Count > 0) {
				RemoveChild((IGui)guis[0]);
			}
		}

		/// <summary>
		/// Moves the given child to the top of the graphical stack.
		/// </summary>
		/// <param name="gui">The child to raise.</param>
		public virtual void RaiseChild(IGui gui) {
			if (!guis.Contains(gui)) {
				throw new HalflingException(this, "Frame does not contain the Gui.");
			}
			guis.Remove(gui);
			// Inserting at Count appends, placing the child at the top of the stack.
			guis.Insert(guis.Count, gui);
			invokeOrderChanged();
		}

		/// <summary>
		/// Moves the given child to the bottom of the graphical stack.
		/// </summary>
		/// <param name="gui">The child to lower.</param>
		public virtual void LowerChild(IGui gui) {
			if (!guis.Contains(gui)) {
				throw new HalflingException(this, "Frame does not contain the Gui.");
			}
			guis.Remove(gui);
			// Index 0 is the bottom of the stack.
			guis.Insert(0, gui);
			invokeOrderChanged();
		}

		/// <summary>
		/// Gets the child index of the given gui object. O(n) operation.
		/// </summary>
		/// <param name="gui">The gui to get the index for.</param>
		/// <returns>The index of the gui.</returns>
		public virtual int GetIndexOfChild(IGui gui) {
			for (int i = 0; i < guis.Count; i++) {
				// Reference comparison; throws rather than returning -1 when the child is absent.
				if (guis[i] == gui) return i;
			}
			throw new HalflingException(this, "Index of passed gui not found.");
		}

		/// <summary>
		/// Returns the child GUI at the specified integer index. O(1) operation.
		/// </summary>
		/// <param name="index">The index to fetch.</param>
		/// <returns>The child GUI found at that index.</returns>
		public virtual IGui GetChildAtIndex(int index) {
			// Throws ArgumentOutOfRangeException for an index outside 0..NumChildren-1.
			return (IGui)guis[index];
		}

		/// <summary>
		/// Returns an enumerator for the children GUIs this frame holds.
		/// </summary>
		/// <returns>An enumerator for the children GUIs this frame holds.</returns>
		public virtual IEnumerator GetEnumerator() {
			return guis.GetEnumerator();
		}

		/// <summary>
		/// Shows the frame as a pop-up by taking the top callset of the given controller, copying it and pushing it back on top of the stack,
		/// effectively creating two callsets ready to be inputted and drawn in layering order.
		/// Make sure to hide and remove the popups from the controller. This function can be used for any type of callset, but only certain callsets
		/// will result in a popup (basically any callset that draws after it calls Update).
		/// </summary>
		/// <param name="con">The controller to 'popup' the frame on top of.</param>
		public virtual void ShowPopup(Controller con) {
			// The top callset is cloned so the popup keeps the current screen's behaviour
			// underneath, with input and drawing replaced or extended.
			CallSet cs = con.PeekCallSet().Clone();
			// Input is replaced, not added to, so while the popup is up only this frame receives
			// input.
			cs.Input = new ControllerDelegate(onCallSetInput);
			// Draw is appended to the cloned draw handlers, so the frame paints after, and over,
			// the screen beneath.
			cs.Draw += new ControllerDelegate(onCallSetDraw);
			cs.Update = null;	//Just make sure in a rare case where the callset is a popup, it does not call the update function.
			con.PushCallSet(cs);
		}

		/// <summary>
		/// Hides the frame as a pop-up by removing the top callset.
		/// </summary>
		/// <param name="con">The controller to 'hide' the popup by popping the callset off and removing it.</param>
		public virtual void HidePopup(Controller con) {
			// Pops whatever callset is on top; calls must pair with ShowPopup or an unrelated
			// callset is removed.
			con.PopCallSet();
		}
		
		#endregion
		#region Protected Methods

		protected override void inputElements() {
			base.inputElements();
			inputChildren();
		}

		protected virtual void inputChildren() {
			// Cleared before children run so that onChildReacted sets it only for this pass.
			childReacted = false;
			if (childrenMode != Mode.Invisible) {
				// Walks from top to bottom so the topmost child sees input first and can set
				// childReacted before lower children.
				for (int i = guis.Count - 1; i >= 0; i--) {
					((IGui)guis[i]).Input();
				}
			}
		}

		protected override void drawElements() {
			base.drawElements();
			drawChildren();
		}
		
		protected virtual void drawChildren() {
			if (childrenMode != Mode.Invisible) {
				// State is pushed so the clip added for children is undone by PopState and does
				// not leak to siblings.
				gs.Renderer.PushState();
				// Width and height get 1 added so the last row and column of the client area are
				// not clipped away.
				gs.Renderer.State.IntersectClippers(new Geometry.Rect(clientPos.X, clientPos.Y, clientPos.Width + 1, clientPos.Height + 1));
				// Bottom to top, so later children paint over earlier ones, the reverse of the
				// input order.
				for (int i = 0; i < guis.Count; i++) {
					((IGui)guis[i]).Draw();
				}
				gs.Renderer.PopState();
			}
		}

		protected override void calcElements() {
			base.calcElements();
			calcChildren();
		}
		
		protected virtual void calcChildren() {
			if (childrenMode != Mode.Invisible) {
				foreach (IGui g in guis) {
					g.Calc();
				}
			}
		}

		protected virtual void onCallSetInput(Controller con) {	//Controller Callback
			this.Input();
		}
		protected virtual void onCallSetDraw(Controller con) {	//Controller Callback
			Draw();
		}
		/// <summary>
		/// Children are subscribed in AddChild; any reaction marks the frame as having a reacting
		/// child.
		/// </summary>
		protected virtual void onChildReacted(IGui gui) {
			childReacted = true;
		}

		#endregion
		#region My Events

		protected virtual void invokeGuiAdded() {
			if (GuiAdded != null) GuiAdded(this);
		}
		protected virtual void invokeGuiRemoved() {
			if (GuiRemoved != null) GuiRemoved(this);
		}
		protected virtual void invokeOrderChanged() {
			if (OrderChanged != null) OrderChanged(this);
		}

		#endregion

		#region Events

		public event FrameDelegate GuiAdded;
		public event FrameDelegate GuiRemoved;
		public event FrameDelegate OrderChanged;

		#endregion

	}

}
