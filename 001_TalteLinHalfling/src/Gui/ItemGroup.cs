/*
 * Keeps an ordered list of items and a separate ordered selection capped at MaxSelectedItems,
 * raising ItemAdded, ItemRemoved or SelectionChanged after each change. Adding or removing an item
 * also sets or clears its ParentList, and removing first deselects it. Adding a duplicate, or
 * selecting, deselecting, removing or looking up an item that is not in the list, throws
 * HalflingException.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TalteLin.Halfling.Gui {
	public class ItemGroup : IList {

		#region Events
		public event ItemGroupDelegate ItemAdded;
		public event ItemGroupDelegate ItemRemoved;
		public event ItemGroupDelegate SelectionChanged;
		#endregion

		#region Members
		protected ArrayList items = new ArrayList();
		protected ArrayList selectedItems = new ArrayList();
		/// <summary>
		/// Caps how many items stay selected: the default 1 gives single selection, and 0 records
		/// no selection at all, though SelectItem still raises SelectionChanged.
		/// </summary>
		protected int maxSelectedItems = 1;
		#endregion

		#region Constructor
		public ItemGroup() {
		}
		#endregion

		#region Methods
		public virtual void AddItem(IItem item) {
			if (items.Contains(item)) {
				throw new HalflingException(this, "ItemGroup already contains the item.");
			}
			items.Add(item);
			item.ParentList = this;
			invokeItemAdded();
		}

		public virtual void RemoveItem(IItem item) {
			if (!items.Contains(item)) {
				throw new HalflingException(this, "ItemGroup does not contain the item.");
			}
			// Dropping the item from the selection first keeps selectedItems a subset of items;
			// this raises SelectionChanged even when the item was not selected.
			DeselectItem(item);
			items.Remove(item);
			item.ParentList = null;
			invokeItemRemoved();
		}

		public virtual void SelectItem(IItem item) {
			if (!items.Contains(item)) {
				throw new HalflingException(this, "ItemGroup does not contain the item.");
			}
			if (maxSelectedItems > 0) {
				// An item selected again moves to the end instead of being held twice.
				selectedItems.Remove(item);
				// When the selection is full, the oldest entry is dropped: with a cap of 2 and [A,
				// B] selected, selecting C leaves [B, C], and selecting B again then gives [C, B].
				if (selectedItems.Count >= maxSelectedItems) {
					selectedItems.RemoveAt(0);
				}
				selectedItems.Add(item);
			}
			invokeSelectionChanged();
		}

		public virtual void DeselectItem(IItem item) {
			if (!items.Contains(item)) {
				throw new HalflingException(this, "ItemGroup does not contain the item.");
			}
			selectedItems.Remove(item);
			invokeSelectionChanged();
		}

		public virtual void SelectNone() {
			selectedItems.Clear();
			invokeSelectionChanged();
		}

		public virtual void SelectAll() {
			// Replaces the selection with a shallow copy of the item list, so later adds and
			// removes on items do not show up in it.
			this.selectedItems = (ArrayList)this.items.Clone();
			invokeSelectionChanged();
		}

		public virtual bool ItemIsSelected(IItem item) {
			return selectedItems.Contains(item);
		}

		public virtual int GetIndexOfItem(IItem item) {
			for (int i = 0; i < items.Count; i++) {
				// Compares by reference, so an equal but distinct item is not found and the method
				// throws.
				if (items[i] == item) {
					return i;
				}
			}
			throw new HalflingException(this, "Index of passed item not found.");
		}

		public virtual IItem GetItemAtIndex(int index) {
			return (IItem)items[index];
		}
		#endregion

		#region Properties
		public virtual IItem[] SelectedItems {
			get {
				// Each get builds a new array, so changing it does not touch the selection.
				IItem[] selectedItems = new IItem[this.selectedItems.Count];
				for (int i = 0; i < this.selectedItems.Count; i++) {
					selectedItems[i] = (IItem)this.selectedItems[i];
				}
				return selectedItems;
			}
			set {
				// Replaces the selection with the given items in order, without the membership
				// check or cap that SelectItem applies.
				this.selectedItems.Clear();
				foreach (IItem item in value) {
					this.selectedItems.Add(item);
				}
				this.invokeSelectionChanged();
			}
		}

		public virtual int MaxSelectedItems {
			get {
				return this.maxSelectedItems;
			}
			set {
				if (value < 0) {
					throw new HalflingException(this, "MaxSelectedItems must be greater than or equal to zero.");
				}
				this.maxSelectedItems = value;
			}
		}
		#endregion

		#region Invokers
		protected virtual void invokeItemAdded() {
			if (this.ItemAdded != null) {
				this.ItemAdded(this);
			}
		}
		protected virtual void invokeItemRemoved() {
			if (this.ItemRemoved != null) {
				this.ItemRemoved(this);
			}
		}
		protected virtual void invokeSelectionChanged() {
			if (this.SelectionChanged != null) {
				this.SelectionChanged(this);
			}
		}
		#endregion
	}
}
