namespace TalteLin.Halfling.Time
{
	/// <summary>
	/// A proffesional ticker that calls a Ticked event at variable or static intervals depending on calls to Tick.
	/// </summary>
	/// <any_platform />
	public class Ticker
	{	
		/// <summary>
		/// Handlers are added and removed under a lock on this instance. They run on whichever
		/// thread calls Tick.
		/// </summary>
		private event TickerDelegate ticked;
		private bool doReset = true;
		private bool initTick = true;
		private ITickProvider tp;
		
		/// <summary>
		/// The interval values are in the units of the provider's TickCount.
		/// </summary>
		private int initInterval;		// The time before the first tick after a reset.
		private int normInterval;		// The time between all other Ticks.
		private int lastTime = 0;		// last tick time.
		private bool running = false;	// Used for async tick.
		
		/// <summary>An event the program can register with which occurs
		/// once for every time interval given in the constructor.</summary>
		/// <seealso cref="Ticker"/>
		public event TickerDelegate Ticked
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.ticked += value;}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {this.ticked -= value;}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="tickProvider">The implementation of ITickProvider to use as the tick 
		/// source for the timing purposes of this object.</param>
		/// <param name="initInterval">The time to wait between the Reset call or
		/// first Tick call and the next call to the Ticked event.</param>
		/// <param name="normInterval">The time between Ticked events for all but 
		/// the first event after a Reset or the first Tick call.</param>
		public Ticker(ITickProvider tickProvider, int initInterval, int normInterval)
		{
			this.tp = tickProvider;
			this.initInterval = initInterval;
			this.normInterval = normInterval;
		}
		
		/// <summary>
		/// Runs the Ticked event if this is the first call after a reset, or if the 
		/// initial interval (for the first tick after a reset) or the normal interval
		/// has passed since the last tick. Otherwise the event is not triggered
		/// and <c>false</c> returned.
		/// </summary>
		/// <returns>Whether the trigger condition has been met.</returns>
		public bool Tick() 
		{
			// Tick fires at once after construction or Reset, then after initInterval, then every
			// normInterval. For example, with init 500 and norm 100, a reset at 1000 fires, then
			// fires at 1500 or later, then at 1600 or later.
			int curTime = this.tp.TickCount;
			if (doReset)
			{
				lastTime = curTime;
				doReset = false;
				invokeTicked();
				return true;
			}
			else
			{
				if (initTick==true)
				{
					if (curTime>=lastTime+this.initInterval)
					{
						// lastTime becomes the time of this call, not the scheduled time. A late
						// call therefore pushes later ticks back instead of catching up.
						lastTime = curTime;
						initTick = false;
						invokeTicked();
						return true;
					}
					else
						return false;
				}
				else
				{
					if (curTime>=lastTime+this.normInterval)
					{
						lastTime = curTime;
						invokeTicked();
						return true;
					}
					else
						return false;
				}
			}
		}
		/// <summary>
		/// (Re)sets the ticker and fires the associated event next time
		/// <see cref="Tick"/> is called.
		/// </summary>
		public void Reset()
		{
			this.doReset = true;
			this.initTick = true;
		}
		
		/// <summary>The initInterval as defined in the constructor</summary>
		public int InitialDuration
		{
			set {this.initInterval = value;}
			get {return this.initInterval;}
		}
		/// <summary>The normInterval as defined in the constructor</summary>
		public int NormalDuration
		{
			set {this.normInterval = value;}
			get {return this.normInterval;}
		}
		
		/// <summary>
		/// The RunAsync boolean indicates whether the ticker runs asynchronously.
		/// Setting this value to true causes the ticker to call Tick in a loop
		/// on another thread until it is set to false.
		/// </summary>
		public bool RunAsync
		{
			get {return this.running;}
			set 
			{
				// The loop is started only on a false to true change. Setting true while already
				// running does not start a second loop.
				if ( this.running != true )
				{
					if ( value == true )
					{
						// Set before the loop starts, so the loop cannot read it as still false.
						this.running = true;
						VoidDelegate del = new VoidDelegate(this.runAsync);
						// BeginInvoke runs the loop on a thread-pool thread. It calls Tick with no
						// pause until running is set false.
						del.BeginInvoke(null,null);
					}
				}
				// Setting false ends the loop after its current Tick.
				this.running = value;
			}
		}

		private void runAsync()
		{
			while ( this.running )
			{
				this.Tick();
			}
		}

		private void invokeTicked()
		{
			// The check for null means a ticker with no handlers still advances its timing.
			if(this.ticked != null)
				ticked(this);
		}
	}
}
