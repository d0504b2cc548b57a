namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// Anything a Frame can hold: it takes input, draws and recalculates itself, and reports when
	/// the mouse made it react.
	/// </summary>
	public interface IGui {
		/// <summary>
		/// Fires when the Gui reacted to mouse input.
		/// </summary>
		event GuiDelegate Reacted;

		/// <summary>
		/// Processes input.
		/// </summary>
		void Input();

		/// <summary>
		/// Draws the Gui.
		/// </summary>
		void Draw();

		/// <summary>
		/// Recalculates the Gui.
		/// </summary>
		void Calc();

		/// <summary>
		/// Parent the Gui lies in.
		/// </summary>
		IParent Parent { set; }
	}
}
