using System;
using System.Collections;

namespace TalteLin.Halfling.Audio
{
	/// <summary>
	/// Plays a list of sounds one after another, in order or shuffled.
	/// </summary>
	public class PlayList
	{
		Squawker squawker;

		ArrayList tracks = new ArrayList();
		Sound currentTrack = null;

		bool playing = false;

		bool shuffle = false;
		bool autoApply = true;

		double volume = 1.0;
		double speed = 1.0;
	
		/// <summary>
		/// Initializes a PlayList object. Takes the squawker that
		/// manages the sounds. This is needed for starting and stopping
		/// songs in the list.
		/// </summary>
		/// <param name="squawker">The Squawker that manages the sounds.</param>
		public PlayList(Squawker squawker)
		{
			this.squawker = squawker;
		}
		
		/// <summary>
		/// Adds a sound to the play list. If the sound is not required to
		/// be played, make sure it is removed.
		/// </summary>
		/// <param name="track">The sound to add.</param>
		public void AddTrack(Sound track)
		{
			tracks.Add(track);
			
			// The playlist advances when a track raises Stopped, but only while it is in play
			// mode.
			track.Stopped += new SoundDelegate(onTrackFinished);
		}
		
		/// <summary>
		/// Removes a sound from the play list, this also stops the sound from
		/// playing.
		/// </summary>
		/// <param name="track">The sound to remove.</param>
		public void RemoveTrack(Sound track)
		{
			// The handler is unsubscribed, so a removed track no longer drives the playlist.
			track.Stopped -= new SoundDelegate(onTrackFinished);

			// If the track being removed is the current one, a playing list moves on to another
			// track before it is taken out of the list; a paused or stopped list, or one losing its
			// last track, lets it go, so the next Play starts afresh.
			if (currentTrack == track)
			{
				if (playing && tracks.Count > 1)
					playNextTrack();
				else
					currentTrack = null;
			}

			tracks.Remove(track);
			
			squawker.StopSound(track);
		}

#region Public Methods

		/// <summary>
		/// Sets the playlist to play mode.
		/// </summary>
		public void Play()
		{
			playing = true;
            
			// With no current track, playback starts fresh. Otherwise the paused track resumes
			// from where it stopped.
			if (currentTrack == null)
			{
				playNextTrack();
			}
			else
			{
				squawker.PlaySound(currentTrack, false, volume, speed);
			}
		}

		/// <summary>
		/// Stops the playlsit, and reset it to the start.
		/// </summary>
		public void Stop()
		{
			playing = false;
			
			// Clearing currentTrack makes the next Play start the list from the beginning, or from
			// a random track when shuffling.
			if (currentTrack != null)
			{
				squawker.StopSound(currentTrack);
				currentTrack = null;
			}
		}

		/// <summary>
		/// Pauses the playlist, and keeps track of the current
		/// song. This song will play at the resume from where the
		/// pause happened.
		/// </summary>
		public void Pause()
		{
			playing = false;
			
			if (currentTrack != null)
			{
				squawker.PauseSound(currentTrack);
			}
		}

#endregion

#region Public Properties

		/// <summary>
		/// Gets an array of all the tracks that this play list is
		/// managing.
		/// </summary>
		public Sound[] Tracks
		{
			get
			{
				return (Sound[])tracks.ToArray(typeof(Sound));
			}
		}
		
		/// <summary>
		/// Gets the current track that is being played. If the play list
		/// is not playing at the moment, this will return null.
		/// </summary>
		public Sound CurrentTrack
		{
			get
			{
				return currentTrack;
			}
		}

		/// <summary>
		/// Gets/sets whether the sounds in the list will be played
		/// in a shuffled order.
		/// </summary>
		public bool Shuffle
		{
			get
			{
				return shuffle;
			}
			set
			{
				shuffle = value;
			}
		}

		/// <summary>
		/// Gets/sets whether chaning volume or speed will be immediate.
		/// That is, whether the sound will have to be stopped and re-
		/// started in order for the change to take effect.
		/// </summary>
		public bool AutoApply
		{
			get
			{
				return autoApply;
			}
			set
			{
				autoApply = value;
			}
		}
        
		/// <summary>
		/// Gets/sets the volume of the sound ranging from 0.0 
		/// (Muted) to 1.0 (Loudest).
		/// </summary>
		public double Volume
		{
			get
			{
				return volume;
			}
			set
			{
				// A playing sound is paused and played again so the new volume is passed to the
				// squawker. A paused or stopped list stays as it is.
				if (autoApply && playing)
				{
					Pause();
					volume = value;
					Play();
				}
				else
				{
					volume = value;
				}
			}
		}

		/// <summary>
		/// Gets/sets the speed of the sound ranging from 0.0(Slow) to 
		/// any positive value that the sound-device can play at.
		/// </summary>
		public double Speed
		{
			get
			{
				return speed;
			}
			set
			{
				// A playing sound is paused and played again so the new speed is passed to the
				// squawker. A paused or stopped list stays as it is.
				if (autoApply && playing)
				{
					Pause();
					speed = value;
					Play();
				}
				else
				{
					speed = value;
				}
			}
		}
		
#endregion

#region Private Methods

		void playNextTrack()
		{
			if (currentTrack == null)
			{
				if (shuffle)
				{
					currentTrack = selectRandomTrack();
				}
				else
				{
					currentTrack = selectFirstTrack();
				}
			}
			else
			{
				squawker.StopSound(currentTrack);

				if (shuffle)
				{
					currentTrack = selectRandomTrack();
				}
				else
				{
					currentTrack = selectNextTrack();
				}
			}
            
			squawker.PlaySound(currentTrack, false, volume, speed);
		}

		Sound selectFirstTrack()
		{
			// An empty track list makes this throw.
			return (Sound)tracks[0];
		}

		Sound selectNextTrack()
		{
			int i = tracks.IndexOf(currentTrack)+1;
            
			// Wraps from the last track back to the first. If currentTrack is no longer in the
			// list, IndexOf returns -1, so this picks index 0.
			if (i >= tracks.Count)
			{
				i = 0;
			}

			return (Sound)tracks[i];
		}

		Sound selectRandomTrack()
		{
			Sound newTrack = currentTrack;

			// With one track or none the current track is returned as it is, unless there is no
			// current track yet. Otherwise the loop rerolls until a different track comes up, so
			// the same track never plays twice in a row.
			if (tracks.Count > 1 || currentTrack == null)
			{
				while (newTrack == currentTrack)
				{
					int j = TalteLin.Utilities.Rand.Default.Roll( 0, tracks.Count-1 );
					newTrack = (Sound)tracks[j];
				}
			}
			return newTrack;
		}
		
		/// <summary>
		/// A Stop from the playlist itself first sets playing to false or swaps the track, so it
		/// does not cause a double advance.
		/// </summary>
		void onTrackFinished(Sound s)
		{
			if (playing)
				playNextTrack();
		}


#endregion
	}
}
