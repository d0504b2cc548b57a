using System;
using TalteLin.Utilities;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Geometry
{
	/// <summary>
	/// Represents an Angle in radians.
	/// </summary>
	public struct Angle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Angle"/> class using the specified <see cref="float"/>
		/// as the angle in radians.
		/// </summary>
		/// <param name="angle">
		/// The angle in radians to use to initialize this <see cref="Angle"/>.
		/// </param>
		public Angle(float angle)
		{
			this.angle = angle;
			// Normalises to [0, 2π); for example, -π/2 becomes 3π/2 and 5π becomes π. Each loop
			// step moves one turn, so a huge magnitude takes many iterations.
			boundAngle();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Angle"/> class using the specified <see cref="double"/>
		/// as the angle in radians.
		/// </summary>
		/// <param name="angle">
		/// The angle in radians to use to initialize this <see cref="Angle"/>.
		/// </param>
		public Angle(double angle)
		{
			this.angle = angle;
			boundAngle();
		}

		/// <summary>
		/// Converts this <see cref="Angle"/> to degrees.
		/// </summary>
		/// <returns>
		/// The <see cref="double"/> value of this <see cref="Angle"/> in degrees.
		/// </returns>
		public double ToDegrees()
		{
			// The result is always in [0, 360) because the stored angle is normalised.
			return angle * 360 / (2 * Math.PI);
		}
		
		/// <summary>
		/// Writes this <see cref="Angle"/> to an Xml Node.
		/// </summary>
		/// <param name="writer">
		/// An <see cref="XmlDataWriter"/> which to use to do the writing.
		/// </param>
		/// <param name="node">
		/// An <see cref="XmlNode"/> to which to write this <see cref="Angle"/>.
		/// </param>
		public void ToXml(XmlDataWriter writer, System.Xml.XmlNode node)
		{
			xmlWrite(writer, node, this);
		}
		
		/// <summary>
		/// Converts the specified <see cref="double"/> value in degrees to this type.
		/// </summary>
		/// <param name="d">
		/// A <see cref="double"/> containing a value in degrees.
		/// </param>
		/// <returns>
		/// An <see cref="Angle"/> with the specified <paramref name="d"/> value as its angle.
		/// </returns>
		public static Angle FromDegrees(double d)
		{
			// Exactly 360 degrees maps straight to zero; any other value goes through boundAngle
			// during conversion.
			if(d == 360) return 0;
			// The cast on a double goes through the implicit conversion, so the result is
			// normalised; for example, 450 degrees becomes π/2.
			return (Angle)(d * (Math.PI / 180));
		}
		
		/// <summary>
		/// Converts this <see cref="Angle"/> into its float value.
		/// </summary>
		/// <param name="a">
		/// The <see cref="Angle"/> to convert.
		/// </param>
		/// <returns>
		/// The <see cref="float"/> value of this <see cref="Angle"/>.
		/// </returns>
		public static implicit operator float(Angle a)
		{
			// Narrowing to float loses precision; XML read and write go through this float form,
			// so a round trip can alter the low digits.
			return (float)a.angle;
		}
		
		/// <summary>
		/// Converts this <see cref="Angle"/> into its double value.
		/// </summary>
		/// <param name="a">
		/// The <see cref="Angle"/> to convert.
		/// </param>
		/// <returns>
		/// The <see cref="double"/> value of this <see cref="Angle"/>.
		/// </returns>
		public static implicit operator double(Angle a)
		{
			return a.angle;
		}
		
		/// <summary>
		/// Converts the specified <see cref="float"/> into this <see cref="Angle"/> type.
		/// </summary>
		/// <param name="f">
		/// The <see cref="float"/> to convert.
		/// </param>
		/// <returns>
		/// An <see cref="Angle"/> with its value being the value of the specified <see cref="float">float, <paramref cref="f">f</paramref></see>.
		/// </returns>
		public static implicit operator Angle(float f)
		{
			return new Angle(f);
		}
		
		/// <summary>
		/// Converts the specified <see cref="double"/> into this <see cref="Angle"/> type.
		/// </summary>
		/// <param name="d">
		/// The <see cref="double"/> to convert.
		/// </param>
		/// <returns>
		/// An <see cref="Angle"/> with its value being the value of the specified <see cref="double">double, <paramref cref="d">d</paramref></see>.
		/// </returns>
		public static implicit operator Angle(double d)
		{
			return new Angle(d);
		}
		#region Serialization functionality
		
		/// <summary>
		/// Gets an <see cref="XmlObjectReader"/> which can be used
		/// to read this type of object from an Xml Node.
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
		/// Gets an <see cref="XmlObjectWriter"/> which can be used
		/// to write this type of object to an Xml Node.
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
		
		/// <summary>
		/// Reads an <see cref="Angle"/> from an Xml Node.
		/// </summary>
		/// <param name="reader">
		/// An <see cref="XmlDataReader"/> that will be used to read the <see cref="Angle"/>.
		/// </param>
		/// <param name="node">
		/// An <see cref="XmlNode"/> to read the <see cref="Angle"/> from.
		/// </param>
		/// <returns>
		/// The <see cref="Angle"/> created from the <see cref="System.Xml.XmlNode"/>.
		/// </returns>
		public static Angle FromXml(XmlDataReader reader, System.Xml.XmlNode node)
		{
			return (Angle)xmlRead(reader, node, typeof(Angle));
		}
		
		private static bool xmlCheck(Type t, XmlDataReader reader)
		{
			return t == typeof(Angle);
		}
		
		private static object xmlRead(XmlDataReader r, System.Xml.XmlNode n, Type t)
		{
			// Stored as a plain float node; the cast back to Angle normalises the value, so
			// out-of-range XML values are wrapped.
			return (Angle)(float)r.ReadObject(n, typeof(float));
		}
		
		/// <summary>
		/// This overload is distinguished from the reader check only by parameter type, so each
		/// delegate binds to its own method.
		/// </summary>
		private static bool xmlCheck(Type t, XmlDataWriter writer)
		{
			return t == typeof(Angle);
		}
		
		private static void xmlWrite(XmlDataWriter w, System.Xml.XmlNode n, object o)
		{
			w.WriteObject(n, (float)(Angle)o);
		}
		
		#endregion
		
		#region Private Methods
		
		private void boundAngle()
		{
			if(angle < 0)
			{
				do
				{
					angle += (2 * Math.PI);
				}
				while(angle < 0);
			}
			else if(angle >= (2 * Math.PI))
			{
				do
				{
					angle -= (2 * Math.PI);
				}
				while(angle >= (2 * Math.PI));
			}
		}
		
		#endregion
		
		#region Private Members
		
		private double angle;
		
		#endregion
	}
}
