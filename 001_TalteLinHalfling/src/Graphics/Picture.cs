namespace TalteLin.Halfling.Graphics
{
    using System;
    using System.Drawing;
    using System.Xml;

    using TalteLin.Halfling.Geometry;
    using TalteLin.Utilities.Xml;

    /// <summary>
    /// Contains information on drawing the image.
    /// </summary>
    /// <remarks>
    /// The Image member of this structure cannot be changed in renderers, because they are
    /// unable to change their texturemaps while DotNet or any other non-stupid API is in use.
    /// It is here simply for AdvRenderer's ease.
    /// You cannot do the following:
    /// 
    /// image.DrawImage(Picture pic, Rect dest)
    /// {
    ///     pic.Image = image;
    ///     DrawQuad(dest, pic, null);
    /// }
    /// 
    /// Instead you have to make another picture:
    /// 
    /// image.DrawImage(Picture pic, Rect dest)
    /// {
    ///     Picture drawing = pic;
    ///     drawing.Image = image;
    ///     DrawQuad(dest, drawing, null);
    /// }
    /// </remarks>
    public struct Picture : IPicture, ICloneable
    {
        #region Members

        /// <summary>The picture's image.</summary>
        public Image Image;

        /// <summary>The tint color of the picture.</summary>
        /// <remarks>In XML, this is color.RGB.</remarks>
        public Color Color;

        /// <summary>The size of a rectangle using the picture.</summary>
        /// <remarks>In XML, this is size.width and size.height.</remarks>
        public SizeF Size;

        /// <summary>The source rectangle of the picture.</summary>
        /// <remarks>In XML, this is source.top, source.left, source.bottom, source.right.</remarks>
        public RectF Source;

        /// <summary>
        /// MemberwiseClone on a struct returns a boxed copy; the Image reference is shared, not
        /// copied.
        /// </summary>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>Returns a shallow clone of the picture.</summary>
        public Picture Clone()
        {
            // The Image reference is shared between the copy and this picture.
            return (Picture)this.MemberwiseClone();
        }

        /// <summary>Convert this object to an XmlNode.</summary>
        /// <param name="writer">Writer used for writing.</param>
        /// <param name="node">The node to write to.</param>
        /// <remarks>The node passed in is completely removed and rewritten.</remarks>
        public void ToXml(XmlDataWriter writer, System.Xml.XmlNode node)
        {
            // The node's existing children and attributes are removed before the fields are
            // written.
            xmlWrite(writer, node, this);
        }

        #endregion

        #region IPicture Members

        Image IPicture.Image
        {
            get { return Image; }
        }

        System.Drawing.Color IPicture.Color
        {
            get { return Color; }
        }

        System.Drawing.SizeF IPicture.Size
        {
            get { return Size; }
        }

        TalteLin.Halfling.Geometry.RectF IPicture.Source
        {
            get { return Source; }
        }

        #endregion

        #region XmlParsable Members

        /// <summary>Creates an instance of this object from an XmlNode.</summary>
        /// <param name="reader">Reader used for reading.</param>
        /// <param name="node">The node to create from.</param>
        public static Picture FromXml(XmlDataReader reader, XmlNode node)
        {
            // Fields missing from the XML keep the defaults set in xmlRead.
            return (Picture)xmlRead(reader, node, typeof(Picture));
        }

        /// <summary>Gets an instance of the class used to convert this object to and from an XmlNode.
        /// </summary>
        public static XmlObjectReader XmlObjectReader
        {
            get
            {
                // A new reader is built on each get; it accepts both IPicture and Picture.
                XmlObjectReader reader = new XmlObjectReader();
                reader.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
                reader.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
                return reader;
            }
        }

        /// <summary>Gets an instance of the class used to convert this object to and from an XmlNode.
        /// </summary>
        public static XmlObjectWriter XmlObjectWriter
        {
            get
            {
                // A new writer is built on each get; it accepts only Picture, not IPicture.
                XmlObjectWriter writer = new XmlObjectWriter();
                writer.CheckTypeMatch += new TypeWriterRetBoolDelegate(xmlCheck);
                writer.WriteToXml += new WriterNodeObjectDelegate(xmlWrite);
                return writer;
            }
        }

        #endregion

        #region Xml Methods

        private static bool xmlCheck(System.Type t, XmlDataReader reader)
        {
            // Reading answers to IPicture as well, so an IPicture field is filled with a Picture.
            return (t == typeof(IPicture) || t == typeof(Picture));
        }

        private static object xmlRead(XmlDataReader r, System.Xml.XmlNode n, System.Type t)
        {
			// Defaults are set before filling: no image, white tint, zero size and an empty
			// source, so a missing source makes DrawQuad use the whole image.
			Picture p = new Picture();
            p.Image = null;
            p.Color = Color.White;
            p.Size = new SizeF();
            p.Source = RectF.Empty;
            // FillObject works on a boxed copy, so its returned value is cast back and kept; the
            // local p itself would not see the change.
            p = (Picture)XmlDataReader.FillObject(n, p, true, false, r);
            return p;
        }		

        private static bool xmlCheck(Type t, XmlDataWriter writer)
        {
            // Only Picture is written, although reading also accepts IPicture.
            return (t == typeof(Picture));
        }

        private static void xmlWrite(XmlDataWriter w, System.Xml.XmlNode n, object o)
        {
            Picture p = (Picture)o;

            // Clearing first keeps fields left from an earlier write from lingering beside the new
            // ones.
            n.RemoveAll();

            // The Image field is written through whatever image writer the XmlDataWriter holds,
            // which for Display's writer is the image's filename.
            XmlDataWriter.DumpObject(n, p, true, w);
        }

        #endregion
    }
}
