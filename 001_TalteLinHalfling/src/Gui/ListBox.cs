using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Drawing;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Input;

namespace TalteLin.Halfling.Gui  {
	/// <summary>
	/// Represents a ListBox in a GUI.
	/// </summary>
	public class ListBox : ControlEx, IList, IParent, IEnumerable 	{
		/// <summary>
		/// Event that is invoked when an item was added to the list.
		/// </summary>
		public event ListBoxDelegate ItemAdded;
		/// <summary>
		/// Event that is invoked when an item was removed from the list.
		/// </summary>
		public event ListBoxDelegate ItemRemoved;
		/// <summary>
		/// Event that is invoked when the order of items in the list has changed.
		/// </summary>
		public event ListBoxDelegate OrderChanged;
		/// <summary>
		/// Event that is invoked when the selection has been changed.
		/// </summary>
		public event ListBoxDelegate SelectionChanged;

		/// <summary>
		/// Scrollbar of this ListBox.
		/// </summary>
		protected Scrollbar scrollbar;

		/// <summary>
		/// The rightmost position that an active item has after the last calc call.
		/// </summary>
		protected int rightmostItemPos;
		/// <summary>
		/// The bottommost position that an active item has after the last calc call.
		/// </summary>
		protected int bottommostItemPos;

		/// <summary>
		/// ArrayList containing all Items in the ListBox.
		/// </summary>
		protected ArrayList items = new ArrayList ();
		/// <summary>
		/// ArrayList containing all selected Items in the ListBox.
		/// </summary>
		protected ArrayList selectedItems = new ArrayList ();
		/// <summary>
		/// ArrayList containing all active Items (visible Items and partial Items) in the ListBox.
		/// </summary>
		/// <remarks>
		/// Items get calculated at the end of a calc call thus this list contains all active
		/// elements of ListBox since the last calc call.
		/// </remarks>
		protected ArrayList activeItems = new ArrayList ();

		/// <summary>
		/// Maximum number of selected Items.
		/// </summary>
		protected int maxSelectedItems = 1;

		/// <summary>
		/// How items are arranged in this ListBox.
		/// </summary>
		protected ArrangeMode arrangeMode = ArrangeMode.Vertical;
		/// <summary>
		/// How this ListBox is scrolled.
		/// </summary>
		protected ScrollMode scrollMode = ScrollMode.Vertical;
		/// <summary>
		/// Specifies whether to stretch items for the whole size of the ListBox.
		/// </summary>
		protected bool stretch = true;
		/// <summary>
		/// Specifies whether to use absolute coordinates for the itemsize.
		/// </summary>
		protected bool useAbsoluteItemCoordinates = false;
		/// <summary>
		/// Specifies whether to use absolute coordinates for the size of the scrollbar.
		/// </summary>
		protected bool useAbsoluteScrollbarCoordinates = false;
		/// <summary>
		/// Specifies whether the mousewheel is enabled for the scrolling.
		/// </summary>
		protected bool useMouseWheel = true;
		/// <summary>
		/// Specifies whether to use smart background tiles (and not only center tile).
		/// </summary>
		protected bool useSmartBackground = true;
		/// <summary>
		/// Specifies whether to shrink if possible.
		/// </summary>
		protected bool autoShrink = false;
		/// <summary>
		/// Specifies whether to scroll an item to the visible area if it gets selected.
		/// </summary>
		protected bool autoScroll = true;

		/// <summary>
		/// Hotkeys for the next item.
		/// </summary>
		protected Key[] hotkeyNext = null;
		/// <summary>
		/// Hotkeys for the previous item.
		/// </summary>
		protected Key[] hotkeyPrev = null;

		/// <summary>
		/// Specifies whether the items need calculation.
		/// </summary>
		protected bool needCalcItems = true;

		/// <summary>
		/// Constructs a new ListBox with the specified GuiSettings.
		/// </summary>
		/// <param name="gs">The GuiSettings that determines how this ListBox is rendered (and more).</param>
		public ListBox (GuiSettings gs) : base (gs) {
			// Creating the scrollbar first is required because the UseAbsoluteCoordinates and
			// UseAbsoluteBorderSize overrides forward to it and would fail on a null scrollbar.
			createScrollbar ();
			drawStatic = true;
		}

		//-----------------------------------------------------------
		// Functions of this class
		//-----------------------------------------------------------

		/// <summary>
		/// Adds an item to the list.
		/// </summary>
		/// <param name="item">The item that should be added.</param>
		public virtual void AddItem (IItem item) {
			// Duplicates are rejected because the remove, raise and lower methods take out only
			// the first matching entry, and a duplicate would stay behind.
			if (items.Contains (item))
				throw new HalflingException (this, "ListBox already contains the item.");

			// listbox contains the element in items list
			items.Add (item);

			// set elements parent
			item.Parent = this;
			// The item keeps two back references: Parent for the control tree and ParentList for
			// this list.
			item.ParentList = this;

			// need a calc call after adding an element
			needCalc = true;

			// call event
			invokeItemAdded ();
		}

		/// <summary>
		/// Adds multiple items to the list.
		/// </summary>
		/// <param name="items">The items that should be added.</param>
		public virtual void AddItems (params IItem[] items) {
			// loop through all passed items
			foreach (IItem item in items)
				// and add them all
				AddItem (item);
		}

		/// <summary>
		/// Removes an item from the list.
		/// </summary>
		/// <param name="item">The item that should be removed.</param>
		public virtual void RemoveItem (IItem item) {
			// Every list method that takes an item checks membership first and throws for an item
			// it does not hold, so a stray or null item fails early.
			if (!items.Contains (item))
				throw new HalflingException (this, "ListBox does not contain the item.");

			// deselect item even if it is not selected – does not matter
			DeselectItem (item);

			// remove item from lists
			items.Remove (item);

			// unset elements parent
			item.Parent = null;
			// Both back references are cleared so a removed item no longer points at this list.
			item.ParentList = null;

			// need a calc call after removing an element
			needCalc = true;

			// call event
			invokeItemRemoved ();
		}

		/// <summary>
		/// Removes multiple items from the list.
		/// </summary>
		/// <param name="items">The items that should be removed.</param>
		public virtual void RemoveItems (params IItem[] items) {
			// loop through all passed items
			foreach (IItem item in items)
				// and remove them all
				RemoveItem (item);
		}

		/// <summary>
		/// Removes all items from the list.
		/// </summary>
		public virtual void RemoveAll () {
			// while the items list is not empty
			while (items.Count > 0)
				// remove the elements at the first index
				RemoveItem ((IItem)items[0]);
		}

		/// <summary>
		/// Raises an item in the items list.
		/// </summary>
		/// <remarks>
		/// This means an item is arranged at the end of the element list and therefore probably visible earlier.
		/// </remarks>
		/// <param name="item">The item that should be raised one level.</param>
		public virtual void RaiseItem (IItem item) {
			// Raising moves the item to the very end, not one step up. With items A, B, C, raising
			// A gives B, C, A.
			if (!items.Contains (item))
				throw new HalflingException (this, "ListBox does not contain the item.");

			items.Remove (item);
			// Inserting at Count is the same as appending after the removal.
			items.Insert (items.Count, item);

			// need a calc call after ordering the elements
			needCalcItems = true;

			// call event
			invokeOrderChanged ();
		}

		/// <summary>
		/// Lowers an item in the items list.
		/// </summary>
		/// <remarks>
		/// This means an item is arranged at the beginning of the element list and therefore probably visible later.
		/// </remarks>
		/// <param name="item">The item that should be lowered one level.</param>
		public virtual void LowerItem (IItem item) {
			// Lowering moves the item to the very front. With items A, B, C, lowering C gives C,
			// A, B.
			if (!items.Contains (item))
				throw new HalflingException (this, "ListBox does not contain the item.");

			items.Remove (item);
			items.Insert (0, item);

			// need a calc call after ordering the items
			needCalcItems = true;

			// call event
			invokeOrderChanged ();
		}

		/// <summary>
		/// Selects an item.
		/// </summary>
		/// <param name="item">The item that should be selected.</param>
		public virtual void SelectItem (IItem item) {
			if (!items.Contains (item))
				throw new HalflingException (this, "ListBox does not contain the item.");

			// A limit of zero turns selection off, but SelectionChanged is still raised. When the
			// limit is reached the oldest selection, at index 0, is dropped first, so
			// selectedItems stays in the order of selection.
			if (maxSelectedItems > 0) {
				// an item selected again moves to the end instead of being held twice
				selectedItems.Remove (item);

				// remove element if too many elements are selected
				if (selectedItems.Count >= maxSelectedItems)
					selectedItems.RemoveAt (0);

				// add item in selected items list
				selectedItems.Add (item);

				// 'scroll' this item to the visible area
				if (autoScroll)
					ScrollToItem (item);
			}

			// call event
			invokeSelectionChanged ();
		}

		/// <summary>
		/// Selects multiple items.
		/// </summary>
		/// <param name="items">The items that should be selected.</param>
		public virtual void SelectItems (params IItem[] items) {
			// loop through passed elements
			foreach (IItem item in items)
				// and select the elements
				SelectItem (item);
		}

		/// <summary>
		/// Deselects an item.
		/// </summary>
		/// <param name="item">The item that should be deselected.</param>
		public virtual void DeselectItem (IItem item) {
			if (!items.Contains (item))
				throw new HalflingException (this, "ListBox does not contain the item.");

			// remove item from selected items list
			selectedItems.Remove (item);

			// call event
			invokeSelectionChanged ();
		}

		/// <summary>
		/// Deselects multiple items.
		/// </summary>
		/// <param name="items">The items that should be deselected.</param>
		public virtual void DeselectItems (params IItem[] items) {
			// loop through passed elements
			foreach (IItem item in items)
				// and deselect the elements
				DeselectItem (item);
		}

		/// <summary>
		/// Deselects all items.
		/// </summary>
		public virtual void SelectNone () {
			// clear the selected items list
			selectedItems.Clear ();

			// call event
			invokeSelectionChanged ();
		}

		/// <summary>
		/// Selects all items.
		/// </summary>
		public virtual void SelectAll () {
			// create a copy of the items list for the selected items list
			selectedItems = (ArrayList) items.Clone ();

			// call event
			invokeSelectionChanged ();
		}

		/// <summary>
		/// Checks if an item is selected.
		/// </summary>
		/// <param name="item">The item that should be checked.</param>
		/// <returns>True if the passed item is selected, else false.</returns>
		public virtual bool ItemIsSelected (IItem item) {
			// This checks the selection list only. An item that was never added, or was removed,
			// simply gives false.
			return selectedItems.Contains (item);
		}

		/// <summary>
		/// Gets the index of an item.
		/// </summary>
		/// <param name="item">The item whose index should be fetched.</param>
		/// <returns>The index of the passed item.</returns>
		public virtual int GetIndexOfItem (IItem item) {
			// The search compares references, so an equal but different object is not found.
			for (int i = 0; i < items.Count; ++i)
				if (items[i] == item)
					return i;

			throw new HalflingException (this, "Index of passed item not found.");
		}

		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		/// <param name="index">The index of item that should be fetched.</param>
		/// <returns>The item at the passed index.</returns>
		public virtual IItem GetItemAtIndex (int index) {
			return (IItem)items[index];
		}

		/// <summary>
		/// Scrolls to an item and 'centers' it.
		/// </summary>
		/// <param name="item">The item that should be centered.</param>
		public virtual void CenterOnItem (IItem item) {
			// Positions must be current before they are used. A pending layout is worked out here
			// so the offsets below use the latest item rectangles.
			if (needCalc)
				Calc ();

			// A maximum of zero means all content fits, so there is nothing to scroll to.
			if (scrollbar.MaxValue > 0) {
				if (scrollMode == ScrollMode.Vertical)
					scrollbar.Value = item.AbsolutePosition.Top - clientPos.Top + scrollbar.Value;
				else
					scrollbar.Value = item.AbsolutePosition.Left - clientPos.Left + scrollbar.Value;
			}
		}

		/// <summary>
		/// Scrolls an item to the visible area.
		/// </summary>
		/// <remarks>
		/// If an item is already visible in the visible area nothing happens.
		/// </remarks>
		/// <param name="item">The item that should be scrolled to the visible area.</param>
		public virtual void ScrollToItem (IItem item) {
			// The new value is the current offset plus the item's distance outside the client
			// area. An item whose top is 30 pixels above the client top moves the value down by
			// 30. Positions are taken from the last calc, so they are one layout old if
			// needCalcItems is set.
			if (scrollMode == ScrollMode.Vertical) {
				if (item.AbsolutePosition.Top < clientPos.Top)
					scrollbar.Value = item.AbsolutePosition.Top - clientPos.Top + scrollbar.Value;
				else if (item.AbsolutePosition.Bottom > clientPos.Bottom)
					scrollbar.Value = item.AbsolutePosition.Bottom - clientPos.Bottom + scrollbar.Value;
			}
			else {
				if (item.AbsolutePosition.Left < clientPos.Left)
					scrollbar.Value = item.AbsolutePosition.Left - clientPos.Left + scrollbar.Value;
				else if (item.AbsolutePosition.Right > clientPos.Right)
					scrollbar.Value = item.AbsolutePosition.Right - clientPos.Right + scrollbar.Value;
			}
		}

		/// <summary>
		/// Checks if an item is shown in the visible area.
		/// </summary>
		/// <remarks>
		/// This only returns true if the complete item is shown, not if an item is just a partial item.
		/// If you need to know if a partial item is shown just check if the item is contained in the activeItems list.
		/// </remarks>
		/// <param name="item">The item that should be checked.</param>
		/// <returns>True if the item is visible, else false.</returns>
		public virtual bool ItemIsShown (IItem item) {
			// Only the scroll axis is checked. An item that sticks out across the other axis still
			// counts as shown.
			if (scrollMode == ScrollMode.Vertical) {
				if (item.AbsolutePosition.Top >= clientPos.Top &&
				    item.AbsolutePosition.Bottom <= clientPos.Bottom)
					return true;
			}
			else {
				if (item.AbsolutePosition.Left >= clientPos.Left &&
				    item.AbsolutePosition.Right <= clientPos.Right)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Gets an enumerator of items in this ListBox.
		/// </summary>
		/// <returns>An enumerator containing all items in this ListBox.</returns>
		public virtual IEnumerator GetEnumerator () {
			return items.GetEnumerator ();
		}

		//-----------------------------------------------------------
		// Accessors of this class
		//-----------------------------------------------------------

		/// <summary>
		/// Gets the item at the specified index.
		/// <see cref="ListBox.GetItemAtIndex">GetItemAtIndex</see>
		/// </summary>
		/// <param name="i">The index of the item that should be returned.</param>
		/// <returns>The item at the passed index.</returns>
		public virtual IItem this[int i] {
			get { return GetItemAtIndex (i); }
		}

		/// <summary>
		/// Gets the number of items in this ListBox.
		/// </summary>
		/// <value>The number of elements in this ListBox.</value>
		public virtual int NumItems {
			get { return items.Count; }
		}

		/// <summary>
		/// Gets the selected items of this ListBox.
		/// Fill this array with configured elements to change the selection.
		/// </summary>
		/// <value>An array with selected items of this ListBox.</value>
		public virtual IItem[] SelectedItems {
			get {
				// The getter returns a fresh copy, so changing the array does not change the
				// selection.
				IItem[] arr = new IItem[selectedItems.Count];
				for (int i = 0; i < selectedItems.Count; ++i)
					arr[i] = (IItem)selectedItems[i];
				return arr;
			}
			set {
				// The setter skips the membership check and the MaxSelectedItems limit that
				// SelectItem enforces, and it does not auto-scroll.
				selectedItems.Clear ();
				foreach (IItem item in value)
					selectedItems.Add (item);

				// call event
				invokeSelectionChanged ();
			}
		}

		public virtual State InheritableState {
			get {
				// Children see this list's real state only while the mouse is over the inner area.
				// Elsewhere they see Disabled if the list is disabled, and None otherwise.
				if (absInnerPos.Contains (gs.Mouse.Location))
					return state;

				if (state == State.Disabled)
					return State.Disabled;

				return State.None;
			}
		}

		/// <summary>
		/// Gets or sets the number of maximum selected items.
		/// </summary>
		/// <value>Maximum number of selected items.</value>
		public virtual int MaxSelectedItems {
			get { return maxSelectedItems; }
			set {
				// Zero is allowed and means nothing can be selected. Lowering the limit does not
				// trim a selection that is already larger.
				if (value < 0)
					throw new HalflingException (this, "MaxSelectedItems must be greater than or equal to zero.");
				maxSelectedItems = value;
			}
		}

		/// <summary>
		/// Gets or sets how items are arranged in this ListBox.
		/// </summary>
		/// <value>How items are arranged in this ListBox.</value>
		public virtual ArrangeMode ArrangeMode {
			get { return arrangeMode; }
			set {
				arrangeMode = value;
				needCalcItems = true; // need calc call after arranging items
			}
		}

		/// <summary>
		/// Gets or sets how this ListBox is scrolled.
		/// </summary>
		/// <value>How this ListBox is scrolled.</value>
		public virtual ScrollMode ScrollMode {
			get { return scrollMode; }
			set {
				scrollMode = value;

				// The scrollbar is rebuilt on a mode change because vertical and horizontal bars
				// are different classes. The new bar starts with default values, and the old bar's
				// ValueChanged handler stays attached.
				createScrollbar ();

				needCalcItems = true; // need calc call after scrolling items
			}
		}

		/// <summary>
		/// Gets or sets whether to stretch items to the size of the ListBox.
		/// </summary>
		/// <value>True to enable stretching of items, else false.</value>
		public virtual bool Stretch {
			get { return stretch; }
			set {
				stretch = value;
				needCalcItems = true; // need calc call after stretching items
			}
		}

		public override bool UseAbsoluteCoordinates {
			get { return base.UseAbsoluteCoordinates; }
			set {
				base.UseAbsoluteCoordinates = value;
				// The scrollbar is kept in step with the list's own coordinate and border
				// settings.
				scrollbar.UseAbsoluteCoordinates = value;
			}
		}

		public override bool UseAbsoluteBorderSize {
			get { return base.UseAbsoluteBorderSize; }
			set {
				base.UseAbsoluteBorderSize = value;
				scrollbar.UseAbsoluteBorderSize = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to use absolute coordinates for the items.
		/// </summary>
		/// <remarks>
		/// If you set it to true, this means the item size is not calculated depending on the size of
		/// the ListBox but represents the real (absolute) size of the items.
		/// </remarks>
		/// <value>True to use absolute item coordinates, else false.</value>
		public virtual bool UseAbsoluteItemCoordinates {
			get { return useAbsoluteItemCoordinates; }
			set {
				useAbsoluteItemCoordinates = value;
				needCalcItems = true; // need calc call after using absolute item coordinates
			}
		}

		/// <summary>
		/// Gets or sets whether to use absolute coordinates for the scrollbar.
		/// </summary>
		/// <remarks>
		/// If you set it to true, this means the scrollbar size is not calculated depending on the size of the
		/// ListBox but represents the real (absolute) size of the scrollbar.
		/// </remarks>
		/// <value>True to use absolute scrollbar coordinates, else false.</value>
		public virtual bool UseAbsoluteScrollbarCoordinates {
			get { return useAbsoluteScrollbarCoordinates; }
			set {
				useAbsoluteScrollbarCoordinates = value;
				// This sets needCalc, not needCalcItems, because the scrollbar size changes the
				// client area and the whole layout has to be worked out again.
				needCalc = true; // need calc call after using absolute scrollbar coordinates		
			}
		}

		/// <summary>
		/// Gets or sets whether to use the mousewheel for scrolling.
		/// </summary>
		/// <value>True to use the mousewheel for scrolling, else false.</value>
		public virtual bool UseMouseWheel {
			get { return useMouseWheel; }
			set {
				useMouseWheel = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to use smart background tiles for this ListBox.
		/// </summary>
		/// <remarks>
		/// To use smart background tiles, you need all background tiles (center, upper left, up, upper right, ...).
		/// </remarks>
		/// <value>True to use smart background tiles, else false.</value>
		public virtual bool UseSmartBackground {
			get { return useSmartBackground; }
			set { useSmartBackground = value; }
		}

		/// <summary>
		/// Gets or sets hotkeys combination for the buttonLess hotkeys of the scrollbar.
		/// </summary>
		/// <value>Keys to use for the buttonLess hotkeys of the scrollbar.</value>
		public virtual Key[] ScrollbarButtonLessHotkeyCombo {
			get { return scrollbar.ButtonLessHotkeyCombo; }
			set { scrollbar.ButtonLessHotkeyCombo = value; }
		}

		/// <summary>
		/// Sets the buttonLess hotkey to the scrollbar.
		/// </summary>
		/// <value>Key to use for the hotkey.</value>
		public virtual Key ScrollbarButtonLessHotkey {
			set { scrollbar.ButtonLessHotkey = value; }
		}

		/// <summary>
		/// Gets or sets hotkeys combination for the buttonMore hotkeys of the scrollbar.
		/// </summary>
		/// <value>Keys to use for the buttonMore hotkeys of the scrollbar.</value>
		public virtual Key[] ScrollbarButtonMoreHotkeyCombo {
			get { return scrollbar.ButtonMoreHotkeyCombo; }
			set { scrollbar.ButtonMoreHotkeyCombo = value; }
		}

		/// <summary>
		/// Sets the buttonMore hotkey for the scrollbar.
		/// </summary>
		/// <value>Key to use for the hotkey.</value>
		public virtual Key ScrollbarButtonMoreHotkey {
			set { scrollbar.ButtonMoreHotkey = value; }
		}

		/// <summary>
		/// Gets or sets hotkeys combination to select next item.
		/// </summary>
		/// <remarks>
		/// Example:
		/// If you want to map the next item hotkey to [LeftControl] and [Space],
		/// set it to Key[] {Key.LeftControl, Key.Space}.
		/// </remarks>
		/// <value>The keys for the next item hotkeys.</value>
		public virtual Key[] NextItemHotkeyCombo {
			get { return hotkeyNext; }
			set { hotkeyNext = value; }
		}

		/// <summary>
		/// Sets the hotkey to select next item.
		/// </summary>
		/// <value>Key to use for the next item hotkeys.</value>
		public virtual Key NextItemHotkey {
			set { hotkeyNext = new Key[] {value}; }
		}

		/// <summary>
		/// Gets or sets hotkeys combination to select previous item.
		/// </summary>
		/// <remarks>
		/// Example:
		/// If you want to map the next item hotkey to [LeftControl] and [Space],
		/// set it to Key[] {Key.LeftControl, Key.Space}.
		/// </remarks>
		/// <value>The keys for the previous item hotkeys.</value>
		public virtual Key[] PrevItemHotkeyCombo {
			get { return hotkeyPrev; }
			set { hotkeyPrev = value; }
		}

		/// <summary>
		/// Sets the hotkey to select previous item.
		/// </summary>
		/// <value>Key to use for the previous item hotkeys.</value>
		public virtual Key PrevItemHotkey {
			set { hotkeyPrev = new Key[] {value}; }
		}

		/// <summary>
		/// Gets or sets whether to shrink the ListBox if possible.
		/// </summary>
		/// <value>True to auto shrink the ListBox if possible, else false.</value>
		public virtual bool AutoShrink {
			get { return autoShrink; }
			set {
				autoShrink = value;
				needCalc = true;
			}
		}

		/// <summary>
		/// Gets or sets whether to scroll an item to the visible area if it gets selected
		/// </summary>
		/// <value>True to scroll an item to the visible area if it gets selected, else false.</value>
		public virtual bool AutoScroll {
			get { return autoScroll; }
			set { autoScroll = value; }
		}

		//-----------------------------------------------------------
		// Protected functions of this class that we need
		//-----------------------------------------------------------

		/// <summary>
		/// Creates a new scrollbar depending on the ScrollMode.
		/// </summary>
		protected virtual void createScrollbar () {
			// Settings are copied from the current list state so a rebuilt bar matches the old
			// one. Hotkeys, value and maximum are not carried over.
			if (scrollMode == ScrollMode.Vertical)
				scrollbar = new VerticalScrollbar (gs.ListBoxScrollbarGuiSettings);

			else
				scrollbar = new HorizontalScrollbar (gs.ListBoxScrollbarGuiSettings);

			scrollbar.Parent = this;
			scrollbar.Mode = Mode.Invisible;
			scrollbar.DrawFlags = gs.ListBoxScrollbarDrawFlags;
			scrollbar.Holdable = gs.ListBoxScrollbarHoldable;
			scrollbar.UseAbsoluteCoordinates = UseAbsoluteCoordinates;
			scrollbar.UseAbsoluteBorderSize = UseAbsoluteBorderSize;
			scrollbar.IncrementCount = gs.ListBoxScrollbarIncrementCount;
			// Scrolling only marks the items for a new layout. The positions are updated at the
			// next input or draw.
			scrollbar.ValueChanged += new ScrollbarDelegate (onScrolled);
		}

		/// <remarks>
		/// A ListBox needs also to update the scrollbar and its items.
		/// </remarks>
		protected override void inputElements () {
			// The order matters: the scrollbar is read before the hotkeys and items, so a scroll
			// in this frame moves the items before they get their input.
			base.inputElements ();

			// always need to input the scrollbar after super call
			inputScrollbar ();

			// input hotkeys
			inputHotkeys ();

			// input items
			inputItems ();
		}

		/// <summary>
		/// Inputs items.
		/// </summary>
		protected virtual void inputItems () {
			// Items are laid out again before input so hit tests use the current scroll offset.
			if (needCalcItems)
				calcItems ();

			foreach (IItem item in activeItems)
				item.Input ();
		}

		/// <summary>
		/// Inputs the scrollbar.
		/// </summary>
		protected virtual void inputScrollbar () {
			// input the scrollbar
			scrollbar.Input ();

			// calc mousewheel input
			if (useMouseWheel &&
			    absOuterPos.Contains (gs.Mouse.Location) &&
			    scrollbar.Mode == Mode.Active) {
				// relative movement upwards (to top)
				if (gs.Mouse.RelativeWheelPos > 0)
					scrollbar.Value -= scrollbar.IncrementCount;
				// relative movement downwards (to bottom)
				else if (gs.Mouse.RelativeWheelPos < 0)
					scrollbar.Value += scrollbar.IncrementCount;
			}
		}

		/// <summary>
		/// Inputs hotkeys.
		/// </summary>
		protected virtual void inputHotkeys () {
			// check hotkeys
			if (items.Count > 0 && state != State.Disabled) {
				// Next is checked before Prev, so if both combos are held only Next acts. The
				// ticker limits how often the key repeats while held, and it is reset when neither
				// combo is held.
				if (hotkeyNext != null &&
				    hotkeyNext.Length > 0 &&
				    gs.Keyboard.KeysDown (hotkeyNext)) {
					// Next moves on from the most recently selected item, which is the last entry
					// in selectedItems. Nothing happens once the last item in the list is
					// selected.
					if (ticker.Tick ()) {
						// no item selected, select first element
						if (selectedItems.Count == 0)
							SelectItem ((IItem)items[0]);
						// select next item if last item is not selected
						else if (!ItemIsSelected ((IItem)items[items.Count -1]))
							SelectItem ((IItem)items[GetIndexOfItem ((IItem)selectedItems[selectedItems.Count -1]) + 1]);
					}
				}
				else if (hotkeyPrev != null &&
					hotkeyPrev.Length > 0 &&
					gs.Keyboard.KeysDown (hotkeyPrev)) {
					// Prev moves back from selectedItems[0], the oldest selection, which is the
					// same as the latest one only when at most one item is selected.
					if (ticker.Tick ()) {
						// no item selected, select first element
						if (selectedItems.Count == 0)
							SelectItem ((IItem)items[0]);
						// select previous item if first item is not selected
						else if (!ItemIsSelected ((IItem)items[0]))
							SelectItem ((IItem)items[GetIndexOfItem ((IItem)selectedItems[0]) - 1]);
					}
				}
				else
					ticker.Reset ();
			}
			else
				ticker.Reset ();
		}

		/// <remarks>
		/// A ListBox must also draw its items and the scrollbar.
		/// </remarks>
		protected override void drawElements () {
			// Drawing order sets the layering: background, then items, then the scrollbar on top.
			base.drawElements ();

			drawItems ();
			drawScrollbar ();
		}

		protected override void drawCenterTile () {
			// Smart background fills only the parts of the client area not covered by items, using
			// three clipped passes around the last item, instead of one full tile under
			// everything.
			if (useSmartBackground && activeItems.Count > 0) {
				Rect newArea = new Rect ();
				// The last entry in items is used as the end of the item grid, whether or not it
				// is on screen.
				Rect lastElementAbsPos = ((IItem)items[items.Count - 1]).AbsolutePosition;
			
				// render background tiles
				gs.Renderer.PushState ();
				if (arrangeMode == ArrangeMode.Vertical) {
					newArea.Left = rightmostItemPos;
					newArea.Right = clientPos.Right;
					newArea.Top = clientPos.Top;
					newArea.Bottom = lastElementAbsPos.Bottom;

					gs.Renderer.State.Clipper = newArea;
					drawTile (clientPos, TileLocation.Center);

					newArea.Left = clientPos.Left;
					newArea.Right = lastElementAbsPos.Left;
					newArea.Top = bottommostItemPos;
					newArea.Bottom = clientPos.Bottom;

					gs.Renderer.State.Clipper = newArea;
					drawTile (clientPos, TileLocation.Center);

					newArea.Left = lastElementAbsPos.Left;
					newArea.Right = clientPos.Right;
					newArea.Top = lastElementAbsPos.Bottom;
					newArea.Bottom = clientPos.Bottom;

					gs.Renderer.State.Clipper = newArea;
					drawTile (clientPos, TileLocation.Center);
				}
				else {
					newArea.Left = clientPos.Left;
					newArea.Right = lastElementAbsPos.Right;
					newArea.Top = bottommostItemPos;
					newArea.Bottom = clientPos.Bottom;

					gs.Renderer.State.Clipper = newArea;
					drawTile (clientPos, TileLocation.Center);

					newArea.Left = rightmostItemPos;
					newArea.Right = clientPos.Right;
					newArea.Top = clientPos.Top;
					newArea.Bottom = lastElementAbsPos.Top;

					gs.Renderer.State.Clipper = newArea;
					drawTile (clientPos, TileLocation.Center);

					newArea.Left = lastElementAbsPos.Right;
					newArea.Right = clientPos.Right;
					newArea.Top = lastElementAbsPos.Top;
					newArea.Bottom = clientPos.Bottom;

					gs.Renderer.State.Clipper = newArea;
					drawTile (clientPos, TileLocation.Center);
				}
				// The state pushed above is popped here so the clippers set for the passes do not
				// reach later drawing.
				gs.Renderer.PopState ();
			}
			else
				drawTile (clientPos, TileLocation.Center);
		}

		/// <summary>
		/// Draws items.
		/// </summary>
		protected virtual void drawItems () {
			if (needCalcItems)
				calcItems ();

			gs.Renderer.PushState ();
			// Items are clipped to the client area so partly visible items do not draw over the
			// border or the scrollbar.
			gs.Renderer.State.IntersectClippers (clientPos);

			// draw all active items
			foreach (IItem item in activeItems)
				item.Draw ();

			gs.Renderer.PopState ();
		}

		/// <summary>
		/// Draws the scrollbar.
		/// </summary>
		protected virtual void drawScrollbar () {
			scrollbar.Draw ();
		}

		/// <remarks>
		/// A ListBox additionally also calcs the position of the scrollbar and its items.
		/// </remarks>
		protected override void calcElements () {
			// The order matters. Scrollbar mode is needed for its position, its position for the
			// client area, the client area for item layout, and item extents for the maximum
			// value.
			base.calcElements ();

			// calc scrollbar values
			calcScrollbarValues ();

			// calc scrollbar position
			calcScrollbarPos ();

			// calc client position
			calcClientPos ();

			// calc items positions
			calcItems ();

			// try to shrink the listbox
			if (autoShrink) {
				Rect rect = clientPos;
				// Extents are turned back from scrolled screen positions into content positions by
				// adding the scroll offset on the scrolled axis.
				rect.Right = rightmostItemPos + (scrollMode == ScrollMode.Horizontal ? scrollbar.Value : 0);
				rect.Bottom = bottommostItemPos + (scrollMode == ScrollMode.Vertical ? scrollbar.Value : 0);

				shrink (rect);
			}

			// calc scrollbar max value
			calcScrollbarMaxValue ();
		}

		/// <summary>
		/// Calcs the mode, paddle size and increment count of the scrollbar.
		/// </summary>
		protected virtual void calcScrollbarValues () {
			int visibleSize;
			int contentSize;
			// Content size is estimated from item count and item size, not from the actual layout.
			SizeF itemSize = getItemSize (clientPos);

			// calc the visible size and the size of all items in scroll direction
			if (arrangeMode == ArrangeMode.Vertical) {
				if (scrollMode == ScrollMode.Horizontal) {
					visibleSize = clientPos.Width;
					// At least one item fits per column, so a client area smaller than an item
					// does not divide by zero. For example 10 items with 4 per column give 3
					// columns.
					int itemsPerColumn = (int)(clientPos.Height / itemSize.Height);
					if (itemsPerColumn < 1)
						itemsPerColumn = 1;
					int numColumns = items.Count / itemsPerColumn;
					if (items.Count % itemsPerColumn > 0)
						++numColumns;
					contentSize = numColumns * (int)itemSize.Width;
				}
				else {
					visibleSize = clientPos.Height;
					contentSize = items.Count * (int)itemSize.Height;
				}
			}
			else if (scrollMode == ScrollMode.Horizontal) {
				visibleSize = clientPos.Width;
				contentSize = items.Count * (int)itemSize.Width;
			}
			else {
				visibleSize = clientPos.Height;
				// At least one item fits per row. For example 10 items with 3 per row give 4 rows.
				int itemsPerRow = (int)(clientPos.Width / itemSize.Width);
				if (itemsPerRow < 1)
					itemsPerRow = 1;
				int numRows = items.Count / itemsPerRow;
				if (items.Count % itemsPerRow > 0)
					++numRows;
				contentSize = numRows * (int)itemSize.Height;
			}

			// calc the increment count
			if (useAbsoluteItemCoordinates)
				scrollbar.IncrementCount = gs.ListBoxScrollbarIncrementCount;
			else if (scrollMode == ScrollMode.Vertical)
				scrollbar.IncrementCount = (int)(gs.ListBoxScrollbarIncrementCount / gs.Scale.Height * parentPos.Height);
			else
				scrollbar.IncrementCount = (int)(gs.ListBoxScrollbarIncrementCount / gs.Scale.Width * parentPos.Width);

			// show the scrollbar only if the items do not fit into the visible area
			if (contentSize > visibleSize) {
				scrollbar.Mode = Mode.Active;
				// The paddle size is kept at 1 or more so a collapsed client area does not give a
				// zero paddle.
				if (visibleSize < 1)
					visibleSize = 1;
				scrollbar.PaddleSize = visibleSize;
			}
			else {
				scrollbar.Mode = Mode.Invisible;
				// The offset goes back to zero when the bar hides, so the items do not stay
				// scrolled when everything fits.
				scrollbar.Value = 0;
			}
		}

		/// <summary>
		/// Calcs the position of the scrollbar.
		/// </summary>
		protected virtual void calcScrollbarPos () {
			// A hidden scrollbar is given an empty rectangle.
			Rect pos = new Rect ();

			// set scrollbar position if enabled
			if (scrollbar.Mode == Mode.Active) {
				if (scrollMode == ScrollMode.Vertical) {
					if (useAbsoluteCoordinates || useAbsoluteScrollbarCoordinates) {
						pos = absInnerPos;
						pos.Left = absInnerPos.Right - (int)gs.ListBoxScrollbarSize;
					}
					else {
						pos = absInnerPos;
						// The bar width is given in settings scale units and turned into pixels
						// against the parent width, unless absolute coordinates are used.
						pos.Left = absInnerPos.Right - (int)(gs.ListBoxScrollbarSize / gs.Scale.Width * parentPos.Width);
					}
				}
				else {
					if (useAbsoluteCoordinates || useAbsoluteScrollbarCoordinates) {
						pos = absInnerPos;
						pos.Top = absInnerPos.Bottom - (int)gs.ListBoxScrollbarSize;
					}
					else {
						pos = absInnerPos;
						pos.Top = absInnerPos.Bottom - (int)(gs.ListBoxScrollbarSize / gs.Scale.Height * parentPos.Height);
					}
				}
			}

			scrollbar.AbsolutePosition = pos;
		}

		/// <summary>
		/// Calcs the position of the client area.
		/// </summary>
		protected override void calcClientPos () {
			clientPos = absInnerPos;

			// set client area position if scrollbar is visible
			if (scrollbar.Mode == Mode.Active) {
				// The client area gives up the strip that the visible scrollbar takes.
				if (scrollMode == ScrollMode.Vertical)
					clientPos.Right = scrollbar.AbsolutePosition.Left;
				else
					clientPos.Bottom = scrollbar.AbsolutePosition.Top;
			}
		}

		/// <summary>
		/// Calcs the position of all active items.
		/// </summary>
		protected virtual void calcItems () {
			Size itemSize = getItemSize (clientPos);
			Rect itemRect = new Rect ();
			
			// set start position
			if (scrollMode == ScrollMode.Vertical) {
				itemRect.X = clientPos.Left;
				// Items start off by the scroll offset, so the value shifts the whole grid.
				itemRect.Y = clientPos.Top - scrollbar.Value;
			}
			else {
				itemRect.X = clientPos.Left - scrollbar.Value;
				itemRect.Y = clientPos.Top;
			}
			itemRect.Width = itemSize.Width;
			itemRect.Height = itemSize.Height;
			
			// clear active items list
			activeItems.Clear ();
			
			// set rightmost item position to 0
			rightmostItemPos = 0;
			// The extents start at 0, not at the client origin, so they are measured in absolute
			// screen coordinates.
			bottommostItemPos = 0;
			
			// calc items positions
			foreach (IItem item in items) {
				// Each item is laid out and worked out even when it is off screen. Only items that
				// overlap the client area go into activeItems for input and drawing.
				item.AbsolutePosition = itemRect;
				item.Calc ();
				
				// add item to the active items list if it is in visible range
				if (itemRect.IntersectsWith (clientPos))
					activeItems.Add (item);
				
				// store the rightmost and bottommost position of an item
				if (itemRect.Right > rightmostItemPos)
					rightmostItemPos = itemRect.Right;
				if (itemRect.Bottom > bottommostItemPos)
					bottommostItemPos = itemRect.Bottom;
				
				// set the start position of the next item based on the current position
				if (arrangeMode == ArrangeMode.Vertical) {
					itemRect.Y += itemSize.Height;
					// When items are stacked vertically and the list scrolls horizontally, an item
					// that runs past the bottom wraps to a new column. A column holds only items
					// that fully fit.
					if (scrollMode == ScrollMode.Horizontal &&
					    itemRect.Bottom > clientPos.Bottom) {
						itemRect.X += itemSize.Width;
						itemRect.Y = clientPos.Top;
					}
				}
				else {
					itemRect.X += itemSize.Width;
					// When items are placed side by side and the list scrolls vertically, an item
					// that runs past the right edge wraps to a new row.
					if (scrollMode == ScrollMode.Vertical &&
					    itemRect.Right > clientPos.Right) {
						itemRect.X = clientPos.Left;
						itemRect.Y += itemSize.Height;
					}
				}
			}

			needCalcItems = false; // items are now calculated
		}

		/// <summary>
		/// Calcs the maximum value of the scrollbar.
		/// </summary>
		protected virtual void calcScrollbarMaxValue () {
			if (items.Count != 0) {
				// The maximum is the content extent measured from the first item minus the visible
				// extent, and 0 when the content fits.
				if (scrollMode == ScrollMode.Vertical)
					scrollbar.MaxValue = Math.Max (0, bottommostItemPos - ((IItem)items[0]).AbsolutePosition.Top - clientPos.Height);
				else
					scrollbar.MaxValue = Math.Max (0, rightmostItemPos - ((IItem)items[0]).AbsolutePosition.Left - clientPos.Width);
			}
			else
				scrollbar.MaxValue = 0;
		}

		/// <summary>
		/// Calcs the itemsize.
		/// </summary>
		/// <param name="rawRect">Rect to use for calculating item size if needed.</param>
		/// <returns>Itemsize.</returns>
		protected Size getItemSize (Rect rawRect) {
			int width;
			int height;

			if (useAbsoluteItemCoordinates) {
				width = (int)gs.ListBoxItemSize.Width;
				height = (int)gs.ListBoxItemSize.Height;
			}
			else {
				// Relative sizes scale the settings size by parent size over the settings scale.
				// For example 100 wide at scale 800 inside a 400 parent gives 50.
				width = (int)(gs.ListBoxItemSize.Width / gs.Scale.Width * parentPos.Width);
				height = (int)(gs.ListBoxItemSize.Height / gs.Scale.Height * parentPos.Height);
			}
			
			// Stretching fills the cross axis: full width for vertical arrangement, full height
			// for horizontal.
			if (stretch) {
				if (arrangeMode == ArrangeMode.Vertical)
					width = rawRect.Width;
				else
					height = rawRect.Height;
			}

			return new Size (width, height);
		}

		/// <remarks>
		/// Just needed to storage values for next calc call and therefore to update item positions.
		/// </remarks>
		protected void onScrolled (Scrollbar scrollbar) {
			needCalcItems = true;
		}

		protected virtual void invokeItemAdded () {
			if (ItemAdded != null)
				ItemAdded (this);
		}

		protected virtual void invokeItemRemoved () {
			if (ItemRemoved != null)
				ItemRemoved (this);
		}

		protected virtual void invokeOrderChanged () {
			if (OrderChanged != null)
				OrderChanged (this);
		}

		protected virtual void invokeSelectionChanged () {
			if (SelectionChanged != null)
				SelectionChanged (this);
		}
	}
}
