namespace TalteLin.Halfling.Animation
{
	using System;
	using TalteLin.Utilities.Xml;
	using System.Xml;
	using Halfling.Graphics;

	/// <summary>
	/// Container for a picture animation
	/// </summary>
	public class AnimatedPicture
	{
		private Picture[] pictures;
		private int interval;

		/// <summary>
		/// Create a new animation with the specified pictures and frame interval
		/// </summary>
		/// <param name="pictures">The pictures to use as animation frames</param>
		/// <param name="interval">The frame interval (in milliseconds)</param>
		public AnimatedPicture(Picture[] pictures, int interval)
		{
			this.pictures = pictures;
			this.interval = interval;
		}

		/// <summary>
		/// Compute the current frame number
		/// </summary>
		/// <param name="time">The time-code offset</param>
		/// <returns>The frame number</returns>
		public int GetFrameFromTime(int time)
		{
			// Integer division picks the frame slot, then the remainder wraps it so the animation
			// loops; with interval 100 and 4 pictures, time 730 gives slot 7 and frame 3. A zero
			// interval or an empty picture array makes this divide by zero, and a negative time
			// gives a negative index.
			return (time / interval) % pictures.Length;
		}

		/// <summary>
		/// Get the current Picture from the specified time-code
		/// </summary>
		/// <param name="time">The time offset from the beginning of the animation</param>
		/// <returns>A Picture to show in the animation frame</returns>
		public Picture GetPictureFromTime(int time)
		{
			// Indexes with the result of GetFrameFromTime, so a negative time throws here rather
			// than wrapping.
			return pictures[GetFrameFromTime(time)];
		}

		/// <summary>
		/// Serialize this AnimatedPicture to the specified XML node
		/// </summary>
		/// <param name="writer">The XML data writer</param>
		/// <param name="n">The XML node to write to</param>
		public void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		/// <summary>
		/// Get or set the frames of the animation
		/// </summary>
		public Picture[] Pictures
		{
			get { return pictures; }
			set { pictures = value; }
		}

		/// <summary>
		/// Get or set the frame interval (milliseconds)
		/// </summary>
		public int Interval
		{
			get { return interval; }
			set { interval = value; }
		}

		/// <summary>
		/// Deserialize an AnimatedPicture from the specified XML node
		/// </summary>
		/// <param name="reader">The XML data reader</param>
		/// <param name="node">The XML node to read from</param>
		public static AnimatedPicture FromXml(XmlDataReader reader, XmlNode node)
		{
			// Reads by element name, so the order of Frames and Interval in the node does not
			// matter, but both names must match what xmlWrite emits.
			return new AnimatedPicture((Picture[]) reader.ReadObject(node, "Frames", typeof(Picture[])),
				(int) reader.ReadObject(node, "Interval", typeof(int)));
		}

		/// <summary>
		/// Get an updated XmlObjectReader for this class
		/// </summary>
		public static XmlObjectReader XmlObjectReader
		{
			get
			{
				XmlObjectReader r = new XmlObjectReader();
				// Each access builds a new reader with handlers bound to the static methods below;
				// the reader answers only for the exact AnimatedPicture type, not for subclasses.
				r.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
				r.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return r;
			}
		}

		/// <summary>
		/// Get an updated XmlObjectWriter for this class
		/// </summary>
		public static XmlObjectWriter XmlObjectWriter
		{
			get
			{
				XmlObjectWriter w = new XmlObjectWriter();
				w.CheckTypeMatch += new TypeWriterRetBoolDelegate(xmlCheck);
				w.WriteToXml += new WriterNodeObjectDelegate(xmlWrite);
				return w;
			}
		}

		private static bool xmlCheck(Type t, XmlDataReader reader) { return t == typeof(AnimatedPicture); }
		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) { return FromXml(r, n); }
		private static bool xmlCheck(Type t, XmlDataWriter writer) { return t == typeof(AnimatedPicture); }
		
		private static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			AnimatedPicture pic = (AnimatedPicture)obj;
			
			// Clears existing children and attributes first, so writing into a reused node never
			// leaves stale frames behind.
			n.RemoveAll();
			
			w.WriteObject(n, "Interval", pic.interval);
			w.WriteObject(n, "Frames", pic.pictures);
		}
	}
}
