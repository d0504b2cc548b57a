using TalteLin.Halfling.Time;

namespace TalteLin.Halfling.Audio
{
#region class Sound
	/// <summary>
	/// Provides an abstract class for the Sound object. The most correct
	/// way to obtain a sound is to use Squawker.CreateSound.
	/// </summary>
	/// <seealso cref="Squawker"/>
	public abstract class Sound
	{
		/// <summary>
		/// Called when sound is either started/resumed.
		/// </summary>
		public event SoundDelegate Playing;
		
		/// <summary>
		/// Called when sound is paused.
		/// </summary>
		public event SoundDelegate Paused;
		
		/// <summary>
		/// Called when sound is stopped.
		/// </summary>
		public event SoundDelegate Stopped;

		/// <summary>
		/// Squawker uses the filename to identify the sound when saving and loading it.
		/// </summary>
		string filename;

		/// <summary>
		/// Creates an abstract Sound object using the given filename.
		/// </summary>
		/// <param name="filename">The filename of the sound file to use.</param>
		public Sound(string filename)
		{
			this.filename = filename;
		}
		
		/// <summary>
		/// Gets the filename of this sound.
		/// </summary>
		public string Filename
		{
			get
			{
				return filename;
			}
		}
		
		/// <summary>
		/// Raises the Playing event with 'this' as the sender.
		/// </summary>
		protected void invokePlaying()
		{
			// Every raise checks for null first, because an event with no subscribers is null.
			if (Playing != null) Playing( this );
		}

		/// <summary>
		/// Raises the Paused event with 'this' as the sender.
		/// </summary>
		protected void invokePaused()
		{
			if (Paused != null) Paused( this );
		}

		/// <summary>
		/// Raises the Stopped event with 'this' as the sender.
		/// </summary>
		protected void invokeStopped()
		{
			if (Stopped != null) Stopped( this );
		}
	}
#endregion
}
