namespace TalteLin.Halfling.Time
{	
	/// <summary>
	/// A Timer to be used in conjunction with <see cref="Ticker"/> as its
	/// tick provider.
	/// </summary>
	/// <remarks>
	/// <para>Custom platform derived objects must supply the function members
	/// and properties to make this abstract class operate: namely
	/// <see cref="Time"/>, <see cref="StartTime"/>, <see cref="Poll"/>, and
	/// <see cref="DebugText"/>. The tick count given to a Ticker is <see cref="Time"/>.</para>
	/// </remarks>
	/// <seealso cref="Ticker"/>
	/// <seealso cref="ITickProvider"/>
	/// <any_platform />
	public abstract class Timer : ITickProvider
	{
		#region ITickProvider Members

		/// <summary>
		/// This is an explicit interface member. A Ticker sees Time as its tick count, so Poll has
		/// to refresh Time for ticks to advance.
		/// </summary>
		int ITickProvider.TickCount
		{
			get
			{
				return this.Time;
			}
		}

		#endregion

		/// <summary>
		/// Polls the platform's time source.
		/// </summary>
		public abstract void Poll();

		/// <summary>The current time, which is also used as the tick count.</summary>
		public abstract int Time{ set; get; }
		
		/// <summary>The time at which timing started.</summary>
		public abstract int StartTime { set; get; }
		
		/// <summary>Returns a string for debugging, such as one showing the Time and StartTime.</summary>
		public abstract string DebugText
		{ 
			get; 
		}
	}
}
