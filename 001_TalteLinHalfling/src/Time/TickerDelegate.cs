namespace TalteLin.Halfling.Time
{
	/// <summary>
	/// The delegate of the Ticked event.
	/// </summary>
	public delegate void TickerDelegate(Ticker ticker);
}
