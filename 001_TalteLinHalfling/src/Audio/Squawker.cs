using System;
using System.Xml;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Audio
{
	/// <summary>
	/// Provides a way to abstractly manage Sound objects. The proper
	/// way to create a Sound object is to call CreateSound on an implementation
	/// of Squawker.
	/// </summary>
	public abstract class Squawker : ISoundCreator
	{
		#region Abstract Methods

		/// <summary>
		/// Called at the beginning of every frame before 
		/// buffering sounds. This should be used to clear out requests
		/// to play sounds to make sure that sounds arn't played twice
		/// during the duration of some iteration, or that a sound was
		/// played while the actual update of physics and all did not happen.
		/// That is, the iteration was dropped.
		/// </summary>
		public abstract void BeginFrame();

		/// <summary>
		/// Called at the end of every frame after the buffering.
		/// This can be used to check for requested play sounds and
		/// play them at will.
		/// </summary>
		public abstract void EndFrame();

		/// <summary>
		/// Creates a sound and returns it. The type of sound is dependant
		/// on the implementation of Squawker.
		/// </summary>
		/// <param name="filename">The filename of the sound file.</param>
		public abstract Sound CreateSound(string filename);

		/// <summary>
		/// Plays the given sound in this squawker.
		/// </summary>
		public abstract void PlaySound(Sound sound, bool loop, double volume, double speed);

		/// <summary>
		/// Stops playing the given sound in this squawker.
		/// </summary>
		public abstract void StopSound(Sound sound);

		/// <summary>
		/// Pauses playing the given sound in this squawker. Calling
		/// PlaySound on the same sound again will restart it from the pause point.
		/// </summary>
		public abstract void PauseSound(Sound sound);

		/// <summary>
		/// Gets text describing the state of this squawker for debugging.
		/// </summary>
		public abstract string DebugText
		{
			get;
		}
		
#endregion
#region Xml load/save

		public Sound CreateSound(XmlDataReader reader, XmlNode node)
		{
			return (Sound)xmlReadSound(reader, node, typeof(Sound));
		}
		public void WriteSound(Sound sound, XmlDataWriter writer, XmlNode node)
		{
			xmlWriteSound(writer, node, sound);
		}

#endregion
#region public methods

		/// <summary>
		/// Provides easy access without providing optional parameters.
		/// </summary>
		public void PlaySound(Sound sound)
		{
			// Plays once, not looped, at full volume and normal speed.
			PlaySound(sound, false, 1.0, 1.0);
		}

#endregion
#region XmlObjectReader and XmlObjectWriter support

		public XmlObjectReader XmlSoundReader
		{
			get
			{
				XmlObjectReader r = new XmlObjectReader();
				r.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheckSound);
				r.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlReadSound);
				return r;
			}
		}
		public XmlObjectWriter XmlSoundWriter
		{
			get
			{
				XmlObjectWriter w = new XmlObjectWriter();
				w.CheckTypeMatch += new TypeWriterRetBoolDelegate(xmlCheckSound);
				w.WriteToXml += new WriterNodeObjectDelegate(xmlWriteSound);
				return w;
			}
		}

		bool xmlCheckSound(Type t, XmlDataReader reader)
		{
			// Reading matches only the declared base type Sound. Writing, below, accepts any
			// subclass.
			return t == typeof(Sound);
		}
		object xmlReadSound(XmlDataReader r, XmlNode n, Type t)
		{
			// Reading builds a new Sound from the stored filename through this squawker's own
			// CreateSound, so the sound type depends on the implementation.
			return CreateSound( (string)r.ReadObject(n, typeof(string)));
		}

		bool xmlCheckSound(Type t, XmlDataWriter writer)
		{
			return typeof(Sound).IsAssignableFrom(t);
		}
		void xmlWriteSound(XmlDataWriter w, XmlNode n, object o)
		{
			Sound s = (Sound)o;

			// An empty filename cannot be read back, so it is rejected before anything is written.
			if (s.Filename == "")
			{
				throw new HalflingException(this, "Cannot write the sound because it has not filename.");
			}

			w.WriteObject(n, s.Filename);
		}

#endregion
	}
}
