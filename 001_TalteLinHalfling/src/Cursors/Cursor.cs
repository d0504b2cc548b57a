using System;
using System.Drawing;
using TalteLin.Utilities.Xml;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;

namespace TalteLin.Halfling.Cursors
{
	/// <summary>
	/// The cursor class represents what the cursor looks like.
	/// </summary>
	public partial class Cursor
	{
		/// <summary>
		/// The picture to draw for the cursor.
		/// </summary>
		public Picture Picture;

		/// <summary>
		/// The angle of the cursor.
		/// </summary>
		public Angle Angle;

		/// <summary>
		/// The location to position the picture.
		/// </summary>
		public Point Offset;

		/// <summary>
		/// Initializes the new object.
		/// </summary>
		public Cursor(Picture picture, Angle angle, Point offset)
		{
			Picture = picture;
			Angle = angle;
			Offset = offset;
		}

		/// <summary>
		/// Initializes a 32 by 32 untinted cursor with its hot spot at the upper-left corner and
		/// no image yet.
		/// </summary>
		public Cursor()
		{
			Picture.Color = Color.White;
			Picture.Size = new SizeF(32, 32);
		}

		/// <summary>
		/// Draws the cursor.
		/// </summary>
		public void Draw(Point loc, IRenderer ren)
		{
			// The second point is the offset as a fraction of the picture size, used as the
			// rotation origin. For example, an offset of (8, 4) on a 32×16 picture gives (0.25,
			// 0.25).
			ren.DrawQuad(GetDrawRect(loc), 0, 0, 0, Angle,
				new PointF(Offset.X / Picture.Size.Width,
				Offset.Y / Picture.Size.Height), Picture.Color,
				Picture.Image, Picture.Source);
		}

		/// <summary>
		/// Gets the drawing rectangle.
		/// </summary>
		public RectF GetDrawRect(Point loc)
		{
			// The rectangle is moved so that the offset point of the picture sits at loc, the hot
			// spot.
			return new RectF(loc.X - Offset.X, loc.Y - Offset.Y,
				Picture.Size.Width, Picture.Size.Height);
		}

		/// <summary>
		/// Writes the cursor to the given XmlDataWriter.
		/// </summary>
		public void ToXml(XmlDataWriter writer, System.Xml.XmlNode node)
		{
			xmlWrite(writer, node, this);
		}

		/// <summary>
		/// Reads the cursor from the given XmlDataReader.
		/// </summary>
		public static Cursor FromXml(XmlDataReader reader, System.Xml.XmlNode node)
		{
			return (Cursor) xmlRead(reader, node, typeof(Cursor));
		}

		#region XML

		/// <summary>
		/// Gets the XmlObjectReader for cursors.
		/// </summary>
		public static XmlObjectReader XmlObjectReader
		{
			get
			{
				XmlObjectReader reader = new XmlObjectReader();
				reader.CheckTypeMatch +=
					new TypeReaderRetBoolDelegate(xmlCheck);
				reader.ReadFromXml +=
					new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return reader;
			}
		}

		/// <summary>
		/// Gets the XmlObjectWriter for cursors.
		/// </summary>
		public static XmlObjectWriter XmlObjectWriter
		{
			get
			{
				XmlObjectWriter writer = new XmlObjectWriter();
				writer.CheckTypeMatch +=
					new TypeWriterRetBoolDelegate(xmlCheck);
				writer.WriteToXml +=
					new WriterNodeObjectDelegate(xmlWrite);
				return writer;
			}
		}

		// Private methods to handle the xmlobjectreaders & writers.
		private static bool xmlCheck(Type t, XmlDataReader reader)
		{
			return (t == typeof(Cursor));
		}

		private static object xmlRead(XmlDataReader r,
			System.Xml.XmlNode n, Type t)
		{
			Cursor c = new Cursor();
			c.Picture = (Picture) r.ReadObject(n, "Picture", typeof(Picture));
			c.Angle = (Angle) r.ReadObject(n, "Angle", typeof(Angle));
			c.Offset = (Point) r.ReadObject(n, "Offset", typeof(Point));
			return c;
		}

		private static bool xmlCheck(Type t, XmlDataWriter writer)
		{
			return (t == typeof(Cursor));
		}

		private static void xmlWrite(XmlDataWriter w, System.Xml.XmlNode n, object o)
		{
			Cursor cursor = (Cursor) o;
			// The node's existing contents are cleared first, so writing twice does not leave
			// duplicate children.
			n.RemoveAll();
			w.WriteObject(n, "Picture", cursor.Picture);
			w.WriteObject(n, "Angle", cursor.Angle);
			w.WriteObject(n, "Offset", cursor.Offset);
		}

		#endregion
	}
}
