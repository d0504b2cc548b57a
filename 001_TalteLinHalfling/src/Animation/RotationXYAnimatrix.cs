/*
 * Animates a rotation in the xy plane: the keyframe value interpolated for a time is cast to Angle
 * and passed to Matrix.RotationXY. FromXml and the private xmlWrite keep Duration and Values as
 * named children of a node. The static reader and writer properties hook those routines into the
 * XML utilities for this exact type.
 */
namespace TalteLin.Halfling.Animation
{
	using System;
	using TalteLin.Utilities.Xml;
	using System.Xml;
	using TalteLin.Halfling.Geometry;

	/// <summary>
	/// Represents rotation of the xy plane in an animation.
	/// </summary>
	public class RotationXYAnimatrix : Animatrix
	{
		/// <summary>
		/// A float[1] holds a single 0, so this animatrix gives the same rotation, from angle 0, at
		/// every time.
		/// </summary>
		public RotationXYAnimatrix(int duration) : base(duration, new float[1]) { }
		public RotationXYAnimatrix(int duration, float[] values) : base(duration, values) { }

		public override Matrix ComputeMatrix(int time)
		{
			return Matrix.RotationXY((Angle)this.interpolateValues(time));
		}

		public override void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public static RotationXYAnimatrix FromXml(XmlDataReader reader, XmlNode node)
		{
			return new RotationXYAnimatrix(
				(int)reader.ReadObject(node, "Duration", typeof(int)),
				(float[])reader.ReadObject(node, "Values", typeof(float[]))
				);
		}

		/// <summary>
		/// Gets an updated XmlObjectReader for this class
		/// </summary>
		public static XmlObjectReader XmlObjectReader
		{
			get
			{
				XmlObjectReader r = new XmlObjectReader();
				r.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
				r.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return r;
			}
		}

		/// <summary>
		/// Gets an updated XmlObjectWriter for this class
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

		private static bool xmlCheck(Type t, XmlDataReader reader) { return t == typeof(RotationXYAnimatrix); }
		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) { return FromXml(r, n); }
		private static bool xmlCheck(Type t, XmlDataWriter writer) { return t == typeof(RotationXYAnimatrix); }
		
		private static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			RotationXYAnimatrix animatrix = (RotationXYAnimatrix)obj;
			
			// Existing children and attributes are removed first, so the node ends up with just
			// the Duration and Values that FromXml reads back.
			n.RemoveAll();
			
			w.WriteObject(n, "Duration", animatrix.duration);
			w.WriteObject(n, "Values", animatrix.values);
		}
	}
}
