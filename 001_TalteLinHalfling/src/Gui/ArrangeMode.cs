namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// How items are arranged in a ListBox.
	/// </summary>
	public enum ArrangeMode {
		Vertical,
		Horizontal
	}
}
