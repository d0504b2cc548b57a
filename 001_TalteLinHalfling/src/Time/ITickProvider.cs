namespace TalteLin.Halfling.Time
{
	/// <summary>
	/// Gives a tick count, the time source of a <see cref="Ticker"/>.
	/// </summary>
	public interface ITickProvider
	{
		/// <summary>The current tick count.</summary>
		int TickCount { get; }
	}
}
