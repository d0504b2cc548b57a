namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// How a control works: only an Active control takes input, a Passive or Disabled one is drawn
	/// disabled, an Invisible one is not drawn.
	/// </summary>
	public enum Mode {
		Active,
		Passive,
		Disabled,
		Invisible,
		/// <summary>Same as Active.</summary>
		Normal = Active,
		/// <summary>Drawn and used, the same as Active.</summary>
		Both = Active,
		/// <summary>Drawn but not used, the same as Disabled.</summary>
		DrawOnly = Disabled
	}
}
