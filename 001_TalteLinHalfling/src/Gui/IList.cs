namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// A list of items that keeps their selection.
	/// </summary>
	public interface IList {
		/// <summary>
		/// Selects an item.
		/// </summary>
		void SelectItem(IItem item);

		/// <summary>
		/// Deselects an item.
		/// </summary>
		void DeselectItem(IItem item);

		/// <summary>
		/// Checks if an item is selected.
		/// </summary>
		bool ItemIsSelected(IItem item);
	}
}
