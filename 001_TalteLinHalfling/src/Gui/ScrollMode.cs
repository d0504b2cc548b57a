namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// How a ListBox is scrolled.
	/// </summary>
	public enum ScrollMode {
		Vertical,
		Horizontal
	}
}
