// Stand-in for Managed DirectX: DirectSound devices and secondary buffers. No sound is output: a
// buffer reads its WAV file's format and data length, and its play position runs on a clock at
// the buffer's frequency, so a buffer played once stops when its length has passed.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel { Normal = 1 }

	[Flags]
	public enum BufferPlayFlags { Default = 0, Looping = 1 }

	/// <summary>
	/// The state of a buffer.
	/// </summary>
	public struct BufferStatus
	{
		private bool playing;

		internal BufferStatus(bool playing)
		{
			this.playing = playing;
		}

		public bool Playing
		{
			get { return playing; }
		}
	}

	/// <summary>
	/// A sound device.
	/// </summary>
	public class Device
	{
		public Device()
		{
		}

		public void SetCooperativeLevel(Control owner, CooperativeLevel level)
		{
		}
	}

	/// <summary>
	/// A buffer holding one WAV file's sound. Its play position (in bytes) moves on at the
	/// buffer's frequency while it plays; played once, it stops at the end and goes back to 0.
	/// </summary>
	public class SecondaryBuffer
	{
		private int frequency;
		private int blockAlign;
		private int length;
		private bool playing;
		private bool looping;
		private double position;
		private Stopwatch clock = new Stopwatch();

		/// <summary>
		/// Reads the format and data length of the WAV file (FileNotFoundException when it is
		/// missing, InvalidDataException when it is no PCM WAV file).
		/// </summary>
		public SecondaryBuffer(string fileName, Device parent)
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
			{
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new InvalidDataException(fileName + " is no WAV file.");
				r.ReadInt32();
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new InvalidDataException(fileName + " is no WAV file.");
				bool haveFormat = false;
				while (true)
				{
					if (r.BaseStream.Length - r.BaseStream.Position < 8) throw new InvalidDataException(fileName + " holds no sound data.");
					string id = Encoding.ASCII.GetString(r.ReadBytes(4));
					int size = r.ReadInt32();
					long next = r.BaseStream.Position + size + (size & 1);
					if (id == "fmt ")
					{
						r.ReadInt16();
						int channels = r.ReadInt16();
						frequency = r.ReadInt32();
						r.ReadInt32();
						blockAlign = r.ReadInt16();
						int bits = r.ReadInt16();
						if (blockAlign == 0) blockAlign = channels * bits / 8;
						haveFormat = true;
					}
					else if (id == "data")
					{
						if (!haveFormat) throw new InvalidDataException(fileName + " has no format before its data.");
						length = (int)Math.Min(size, r.BaseStream.Length - r.BaseStream.Position);
						break;
					}
					r.BaseStream.Position = next;
				}
			}
		}

		/// <summary>
		/// Samples per second it plays at.
		/// </summary>
		public int Frequency
		{
			get { return frequency; }
			set
			{
				update();
				frequency = value;
			}
		}

		/// <summary>
		/// Attenuation in hundredths of a decibel (nothing is heard).
		/// </summary>
		public int Volume
		{
			set { }
		}

		/// <summary>
		/// Plays from the current position, once or looping.
		/// </summary>
		public void Play(int priority, BufferPlayFlags flags)
		{
			update();
			looping = (flags & BufferPlayFlags.Looping) != 0;
			playing = true;
			clock.Reset();
			clock.Start();
		}

		/// <summary>
		/// Stops playing and keeps the position.
		/// </summary>
		public void Stop()
		{
			update();
			playing = false;
			clock.Stop();
		}

		public void SetCurrentPosition(int newPosition)
		{
			update();
			position = Math.Max(0, Math.Min(newPosition, length));
		}

		/// <summary>
		/// The play position in bytes.
		/// </summary>
		public int PlayPosition
		{
			get
			{
				update();
				return (int)position;
			}
		}

		public BufferStatus Status
		{
			get
			{
				update();
				return new BufferStatus(playing);
			}
		}

		/// <summary>
		/// Moves the position on by the time played since the last update.
		/// </summary>
		private void update()
		{
			if (!playing) return;
			double seconds = clock.Elapsed.TotalSeconds;
			clock.Reset();
			clock.Start();
			position += seconds * Math.Max(frequency, 0) * blockAlign;
			if (position < length) return;
			if (looping && length > 0)
				position %= length;
			else
			{
				playing = false;
				position = 0;
				clock.Stop();
			}
		}
	}
}
