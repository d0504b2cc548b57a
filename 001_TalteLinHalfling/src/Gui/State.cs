namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Mouse state of a control; the value is the index of the picture and text used to draw it.
	/// </summary>
	public enum State {
		None = 0,
		Over = 1,
		Down = 2,
		Disabled = 3
	}
}
