/*
 * Three animatrices that each scale along one axis, interpolating their keyframes over a looping
 * duration and keeping the other two scale factors at 1. Each class pairs ToXml and FromXml, which
 * store Duration and Values as named children of a node. Each class also has static
 * XmlObjectReader and XmlObjectWriter properties whose checks accept only that exact class.
 */
namespace TalteLin.Halfling.Animation
{
	using System;
	using TalteLin.Utilities.Xml;
	using System.Xml;
	using TalteLin.Halfling.Geometry;

	/// <summary>
	/// Represents scaling along the x axis in an animation.
	/// </summary>
	public class ScalingXAnimatrix : Animatrix
	{
		/// <summary>
		/// The default keyframe {1} makes ComputeMatrix return Matrix.Scaling(1, 1, 1) at every
		/// time.
		/// </summary>
		public ScalingXAnimatrix(int duration) : base(duration, new float[] { 1 }) { }
		public ScalingXAnimatrix(int duration, float[] values) : base(duration, values) { }

		public override Matrix ComputeMatrix(int time)
		{
			// Only x takes the interpolated factor. For values {1, 2} over duration 400, time 100
			// lies in slice 0, a quarter of the way through, giving 1 * 0.75 + 2 * 0.25 = 1.25 and
			// so Matrix.Scaling(1.25, 1, 1).
			return Matrix.Scaling(this.interpolateValues(time), 1, 1);
		}

		public override void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public static ScalingXAnimatrix FromXml(XmlDataReader reader, XmlNode node)
		{
			// Reads the same Duration and Values child names that xmlWrite produces.
			return new ScalingXAnimatrix(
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
				// Each access returns a new reader that matches only ScalingXAnimatrix and builds
				// instances through FromXml.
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

		private static bool xmlCheck(Type t, XmlDataReader reader) { return t == typeof(ScalingXAnimatrix); }

		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) { return FromXml(r, n); }

		private static bool xmlCheck(Type t, XmlDataWriter writer) { return t == typeof(ScalingXAnimatrix); }

		private static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			ScalingXAnimatrix animatrix = (ScalingXAnimatrix)obj;

			// Clearing first means a reused node holds only the freshly written Duration and
			// Values.
			n.RemoveAll();

			w.WriteObject(n, "Duration", animatrix.duration);
			w.WriteObject(n, "Values", animatrix.values);
		}
	}

	/// <summary>
	/// Represents scaling along the y axis in an animation.
	/// </summary>
	public class ScalingYAnimatrix : Animatrix
	{
		/// <summary>
		/// As on the x axis, the default {1} makes this a constant Matrix.Scaling(1, 1, 1).
		/// </summary>
		public ScalingYAnimatrix(int duration) : base(duration, new float[] { 1 }) { }
		public ScalingYAnimatrix(int duration, float[] values) : base(duration, values) { }

		public override Matrix ComputeMatrix(int time)
		{
			// Only y takes the interpolated factor. For values {2, 1} over duration 200, time 150
			// is in slice 0 and 0.75 of the way through, giving 2 * 0.25 + 1 * 0.75 = 1.25 as the
			// y scale.
			return Matrix.Scaling(1, this.interpolateValues(time), 1);
		}

		public override void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public static ScalingYAnimatrix FromXml(XmlDataReader reader, XmlNode node)
		{
			return new ScalingYAnimatrix(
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
				// A fresh reader on each access; its check matches only ScalingYAnimatrix.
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

		private static bool xmlCheck(Type t, XmlDataReader reader) { return t == typeof(ScalingYAnimatrix); }

		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) { return FromXml(r, n); }

		private static bool xmlCheck(Type t, XmlDataWriter writer) { return t == typeof(ScalingYAnimatrix); }

		private static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			ScalingYAnimatrix animatrix = (ScalingYAnimatrix)obj;

			// Removes earlier content so only the current Duration and Values remain on the node.
			n.RemoveAll();

			w.WriteObject(n, "Duration", animatrix.duration);
			w.WriteObject(n, "Values", animatrix.values);
		}
	}

	/// <summary>
	/// Represents scaling along the z axis in an animation.
	/// </summary>
	public class ScalingZAnimatrix : Animatrix
	{
		/// <summary>
		/// The default {1} keeps the z factor at 1, so the matrix does not change over time.
		/// </summary>
		public ScalingZAnimatrix(int duration) : base(duration, new float[] { 1 }) { }
		public ScalingZAnimatrix(int duration, float[] values) : base(duration, values) { }

		public override Matrix ComputeMatrix(int time)
		{
			// Only z takes the interpolated factor, while x and y stay at 1.
			return Matrix.Scaling(1, 1, this.interpolateValues(time));
		}

		public override void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public static ScalingZAnimatrix FromXml(XmlDataReader reader, XmlNode node)
		{
			return new ScalingZAnimatrix(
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
				// A fresh reader on each access; its check matches only ScalingZAnimatrix, and it
				// reads through FromXml.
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

		private static bool xmlCheck(Type t, XmlDataReader reader) { return t == typeof(ScalingZAnimatrix); }

		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) { return FromXml(r, n); }

		private static bool xmlCheck(Type t, XmlDataWriter writer) { return t == typeof(ScalingZAnimatrix); }

		private static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			ScalingZAnimatrix animatrix = (ScalingZAnimatrix)obj;

			// Existing content is cleared so the written Duration and Values are the node's only
			// children.
			n.RemoveAll();

			w.WriteObject(n, "Duration", animatrix.duration);
			w.WriteObject(n, "Values", animatrix.values);
		}
	}
}
