/*
 * Keyframed matrix animations and a list that combines them. An Animatrix spreads its values
 * evenly over a looping duration, and its subclass turns the value for a given time into a matrix.
 * AnimatrixList evaluates every member at one time offset and appends their matrices to the
 * identity. The list also reads and writes itself as XML, mapping each child element name to one
 * concrete Animatrix subclass and back.
 */
namespace TalteLin.Halfling.Animation
{
	using System;
	using TalteLin.Utilities.Xml;
	using TalteLin.Halfling.Geometry;
	using System.Xml;
	using System.Collections;

	/// <summary>
	/// Each shown subclass implements ComputeMatrix by passing interpolateValues(time) to a Matrix
	/// factory.
	/// </summary>
	public abstract class Animatrix
	{
		/// <summary>
		/// Length of one loop, in the same units as the time offsets; with more than one value it
		/// must be nonzero, because interpolateValues takes the time modulo it.
		/// </summary>
		protected int duration;
		/// <summary>
		/// Keyframes spaced evenly across duration, with the first at time 0 and the last only
		/// approached as the looped time nears duration. For duration 1000 and values {0, 10, 20},
		/// time 750 falls in slice (int)(0.75 * 2) = 1 of length 500 and is (750 - 500) / 500 = 0.5
		/// through it, giving 10 * 0.5 + 20 * 0.5 = 15. Time 1000 wraps to 0. A single value is
		/// returned unchanged at every time.
		/// </summary>
		protected float[] values;

		public Animatrix(int duration, float[] values)
		{
			this.duration = duration;
			this.values = values;
		}

		public abstract Matrix ComputeMatrix(int time);
		public abstract void ToXml(XmlDataWriter writer, XmlNode n);
	
		public int Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		public float[] Values
		{
			get { return values; }
			set { values = value; }
		}

		/// <summary>
		/// Do linear interpolation to obtain an animated value at the specified time
		/// </summary>
		/// <param name="time">The time, with 0 being the start of the animation</param>
		/// <returns>The interpolated value</returns>
		protected float interpolateValues(int time)
		{
			// Catch trivial situations (to ease computation further)
			if (values.Length == 1)
				return values[0];

			// First, put the time on the scale of [0, Duration)
			int t = time % duration;

			// The slice: get the corresponding slice value
			int sliceOld = (int)(((float)t / (float)this.duration) * (float)(this.values.Length - 1));

			// Get the amount between the ends of the slice we are at (0 to 1)
			float sliceAmt = (t - sliceOld * ((float)this.duration / (float)(this.values.Length - 1))) / ((float)this.duration / (float)(this.values.Length - 1));

			// Linear interpolation
			return this.values[sliceOld] * (1.0f - sliceAmt) + this.values[sliceOld + 1] * sliceAmt;
		}
	}

	public class AnimatrixList : IEnumerable, ICloneable
	{
		private ArrayList list = new ArrayList();

		public AnimatrixList() { }

		public AnimatrixList(Animatrix[] list)
		{
			this.list = new ArrayList(list);
		}

		/// <summary>
		/// Compute the combination of matrices from a given point
		/// </summary>
		/// <param name="time">The time offset from the start of an animation</param>
		/// <returns>The transformation matrix</returns>
		public Matrix ComputeMatrix(int time)
		{
			// An empty list yields the identity. Every member is evaluated at the same time, so
			// each loops on its own duration, and the matrices are appended in list order, which
			// xmlRead keeps from the element order.
			Matrix m = Matrix.Identity;
			
			foreach (Animatrix anim in this.list)
				m.AppendTransform(anim.ComputeMatrix(time));
	
			return m;
		}

		public void AddAnimatrix(Animatrix a)
		{
			this.list.Add(a);
		}

		public void RemoveAnimatrix(Animatrix a)
		{
			this.list.Remove(a);
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		public AnimatrixList Clone()
		{
			AnimatrixList newList = new AnimatrixList();
			// ArrayList.Clone is shallow: adding or removing entries on the copy leaves this list
			// alone, but both lists share the same Animatrix objects and their value arrays.
			newList.list = (ArrayList)this.list.Clone();
			return newList;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public void ToXml(XmlDataWriter writer, XmlNode n)
		{
			xmlWrite(writer, n, this);
		}

		public Animatrix[] Animatrices
		{
			// The getter returns a fresh array, and the setter copies the given array's references
			// into a new ArrayList.
			get { return (Animatrix[])this.list.ToArray(typeof(Animatrix)); }
			set { this.list = new ArrayList(value); }
		}

		public Animatrix this[int i]
		{
			get { return (Animatrix)list[i]; }
			set { list[i] = value; }
		}
		
		public static AnimatrixList FromXml(XmlDataReader reader, XmlNode node)
		{
			return (AnimatrixList) xmlRead(reader, node, typeof(AnimatrixList));
		}

		/// <summary>
		/// Gets an updated XmlObjectReader for this class
		/// </summary>
		public static XmlObjectReader XmlObjectReader
		{
			// Each access builds a new reader whose check accepts only the exact AnimatrixList
			// type, not subclasses.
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

		private static bool xmlCheck(Type t, XmlDataReader reader) { return t == typeof(AnimatrixList); }

		/// <summary>
		/// Children are read in document order, and each element name chooses the concrete type
		/// handed to r.ReadObject; any other name stops the whole read with an XmlReadException.
		/// </summary>
		private static object xmlRead(XmlDataReader r, XmlNode n, Type t)
		{
			AnimatrixList list = new AnimatrixList();

			foreach (XmlNode node in n.ChildNodes)
			{
				if (node.Name == "ScalingX")
					list.AddAnimatrix((ScalingXAnimatrix) r.ReadObject(node, typeof(ScalingXAnimatrix)));
				else if (node.Name == "ScalingY")
					list.AddAnimatrix((ScalingYAnimatrix) r.ReadObject(node, typeof(ScalingYAnimatrix)));
				else if (node.Name == "ScalingZ")
					list.AddAnimatrix((ScalingZAnimatrix) r.ReadObject(node, typeof(ScalingZAnimatrix)));
				else if (node.Name == "RotationXY")
					list.AddAnimatrix((RotationXYAnimatrix) r.ReadObject(node, typeof(RotationXYAnimatrix)));
				else if (node.Name == "RotationXZ")
					list.AddAnimatrix((RotationXZAnimatrix) r.ReadObject(node, typeof(RotationXZAnimatrix)));
				else if (node.Name == "RotationYZ")
					list.AddAnimatrix((RotationYZAnimatrix) r.ReadObject(node, typeof(RotationYZAnimatrix)));
				else if (node.Name == "TranslationX")
					list.AddAnimatrix((TranslationXAnimatrix) r.ReadObject(node, typeof(TranslationXAnimatrix)));
				else if (node.Name == "TranslationY")
					list.AddAnimatrix((TranslationYAnimatrix) r.ReadObject(node, typeof(TranslationYAnimatrix)));
				else if (node.Name == "TranslationZ")
					list.AddAnimatrix((TranslationZAnimatrix) r.ReadObject(node, typeof(TranslationZAnimatrix)));
				else
					throw new XmlReadException(node, "Unable to parse Animatrix type from \"" + node.Name + "\".");
			}
			
			return list;
		}

		private static bool xmlCheck(Type t, XmlDataWriter writer) { return t == typeof(AnimatrixList); }

		private static void xmlWrite(XmlDataWriter w, XmlNode n, object obj)
		{
			AnimatrixList list = (AnimatrixList)obj;
			
			// Drops existing children and attributes, so a reused node ends up holding only this
			// list's entries.
			n.RemoveAll();
		
			foreach (Animatrix a in list)
			{
				XmlNode child;
			
				// These element names must match those in xmlRead for a round trip. Because of the
				// is tests, a subclass of one of these types is written under its base's name, and
				// any other Animatrix type throws HalflingException.
				if (a is ScalingXAnimatrix)
					child = n.OwnerDocument.CreateElement("ScalingX");
				else if (a is ScalingYAnimatrix)
					child = n.OwnerDocument.CreateElement("ScalingY");
				else if (a is ScalingZAnimatrix)
					child = n.OwnerDocument.CreateElement("ScalingZ");
				else if (a is RotationXYAnimatrix)
					child = n.OwnerDocument.CreateElement("RotationXY");
				else if (a is RotationXZAnimatrix)
					child = n.OwnerDocument.CreateElement("RotationXZ");
				else if (a is RotationYZAnimatrix)
					child = n.OwnerDocument.CreateElement("RotationYZ");
				else if (a is TranslationXAnimatrix)
					child = n.OwnerDocument.CreateElement("TranslationX");
				else if (a is TranslationYAnimatrix)
					child = n.OwnerDocument.CreateElement("TranslationY");
				else if (a is TranslationZAnimatrix)
					child = n.OwnerDocument.CreateElement("TranslationZ");
				else
					throw new HalflingException(list, "Unable to write node for Animatrix type \"" + a.GetType().Name + "\".");
				
				// The new element is appended to n and then filled by WriteObject with this
				// animatrix's own data.
				n.AppendChild(child);
				w.WriteObject(child, a);
			}
		}
	}
}
