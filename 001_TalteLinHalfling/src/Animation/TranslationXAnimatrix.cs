/*
 * Supplies an Animatrix that moves only along the x axis: ComputeMatrix turns the value the base
 * class interpolates for a time into an x translation, with y and z held at 0. Saving goes through
 * xmlWrite, whether started by ToXml or by the XmlObjectWriter. Loading through the
 * XmlObjectReader ends in FromXml, so both sides must use the same "Duration" and "Values" element
 * names.
 */
using System;

using TalteLin.Halfling.Geometry;
using TalteLin.Utilities.Xml;
using System.Xml;

namespace TalteLin.Halfling.Animation
{
	/// <summary>
	/// An Animatrix that will animate the x translation of a 
	/// transformation matrix.
	/// </summary>
	public class TranslationXAnimatrix : Animatrix
	{
		/// <summary>
		/// Without given values the base class gets a one-element array whose single entry is 0.
		/// </summary>
		public TranslationXAnimatrix(int duration)
			: base(duration, new float[1])
		{ }

		public TranslationXAnimatrix(int duration, float[] values)
			: base(duration, values)
		{ }

		public override Matrix ComputeMatrix(int time)
		{
			return Matrix.Translation(interpolateValues(time), 0, 0);
		}

		public override void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public static TranslationXAnimatrix FromXml(XmlDataReader reader, XmlNode node)
		{
			return new TranslationXAnimatrix(
				(int)reader.ReadObject(node, "Duration", typeof(int)),
				(float[])reader.ReadObject(node, "Values", typeof(float[]))
				);
		}

		public static XmlObjectReader XmlObjectReader
		{
			get
			{
				XmlObjectReader r = new XmlObjectReader();
				// Each get builds a new reader. The type check hooked here matches this exact
				// class only, not subclasses.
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
			return t == typeof(TranslationXAnimatrix);
		}
		static object xmlRead(XmlDataReader r, XmlNode n, Type t)
		{
			return TranslationXAnimatrix.FromXml(r, n);
		}

		static bool xmlCheck(Type t, XmlDataWriter writer)
		{
			return (t == typeof(TranslationXAnimatrix));
		}
		static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			TranslationXAnimatrix tr = (TranslationXAnimatrix)obj;

			// Clears the node's existing children and attributes first, so writing into the same
			// node twice leaves no stale Duration or Values entries beside the new ones.
			n.RemoveAll();
            
			w.WriteObject(n, "Duration", tr.duration);
			w.WriteObject(n, "Values", tr.values);
		}
	}
}
