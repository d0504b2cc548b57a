/*
 * Supplies an Animatrix that moves only along the y axis: ComputeMatrix places the base class's
 * interpolated value for a time in the y slot of a translation and leaves x and z at 0. Both ToXml
 * and the XmlObjectWriter write through xmlWrite. The XmlObjectReader reads through FromXml, so
 * the "Duration" and "Values" names written and read must stay the same.
 */
using System;

using TalteLin.Halfling.Geometry;
using TalteLin.Utilities.Xml;
using System.Xml;

namespace TalteLin.Halfling.Animation
{
	/// <summary>
	/// An Animatrix that will animate the y translation of a 
	/// transformation matrix.
	/// </summary>
	public class TranslationYAnimatrix : Animatrix
	{
		/// <summary>
		/// With no values supplied, the base class is given one value, which starts at 0.
		/// </summary>
		public TranslationYAnimatrix(int duration)
			: base(duration, new float[1])
		{ }

		public TranslationYAnimatrix(int duration, float[] values)
			: base(duration, values)
		{ }

		public override Matrix ComputeMatrix(int time)
		{
			return Matrix.Translation(0, interpolateValues(time), 0);
		}

		public override void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public static TranslationYAnimatrix FromXml(XmlDataReader reader, XmlNode node)
		{
			return new TranslationYAnimatrix(
				(int)reader.ReadObject(node, "Duration", typeof(int)),
				(float[])reader.ReadObject(node, "Values", typeof(float[]))
				);
		}

		public static XmlObjectReader XmlObjectReader
		{
			get
			{
				XmlObjectReader r = new XmlObjectReader();
				// A fresh reader is built on every get. The hooked check requires the type to
				// equal this class exactly, so derived types are not matched.
				r.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
				r.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return r;
			}
		}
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

		static bool xmlCheck(Type t, XmlDataReader reader)
		{
			return t == typeof(TranslationYAnimatrix);
		}
		static object xmlRead(XmlDataReader r, XmlNode n, Type t)
		{
			return TranslationYAnimatrix.FromXml(r, n);
		}

		static bool xmlCheck(Type t, XmlDataWriter writer)
		{
			return (t == typeof(TranslationYAnimatrix));
		}
		static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			TranslationYAnimatrix tr = (TranslationYAnimatrix)obj;

			// Removing all children and attributes before writing means a node that is reused
			// keeps only the newly written Duration and Values, not leftovers from an earlier
			// write.
			n.RemoveAll();
            
			w.WriteObject(n, "Duration", tr.duration);
			w.WriteObject(n, "Values", tr.values);
		}
	}
}
