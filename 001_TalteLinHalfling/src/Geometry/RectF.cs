using System;
using System.Drawing;
using System.Xml;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Geometry
{
    /// <summary>
    /// Float rectangle stored as location plus size, the float twin of <see cref="Rect"/>.
    /// Right and Bottom are derived as X+Width and Y+Height.
    /// </summary>
    public struct RectF
    {
        #region Creation

        public RectF(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
        public RectF(PointF p, SizeF s)
        {
            x = p.X;
            y = p.Y;
            width = s.Width;
            height = s.Height;
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            return obj is RectF && this == (RectF)obj;
        }
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode() ^ width.GetHashCode() ^ height.GetHashCode();
        }

        /// <summary>
        /// Checks if the rectangle equals <see cref="Empty"/>.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this == Empty;
            }
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Converts to <see cref="Rect"/>, truncating toward zero.
        /// </summary>
        public Rect ToRect()
        {
            return new Rect((int)x, (int)y, (int)width, (int)height);
        }

        #endregion

        #region Containment

        /// <summary>
        /// Checks if <paramref name="p"/> is contained within the rectangle; the right and bottom
        /// edges are excluded.
        /// </summary>
        public bool Contains(PointF p)
        {
            return x <= p.X && p.X < Right && y <= p.Y && p.Y < Bottom;
        }
        /// <summary>
        /// Checks if <paramref name="r"/> is entirely contained within the rectangle.
        /// </summary>
        public bool Contains(RectF r)
        {
            return x <= r.x && r.Right <= Right && y <= r.y && r.Bottom <= Bottom;
        }
        /// <summary>
        /// Checks if any part of <paramref name="r"/> is contained within the rectangle.
        /// </summary>
        public bool IntersectsWith(RectF r)
        {
            return r.x < Right && x < r.Right && r.y < Bottom && y < r.Bottom;
        }

        #endregion

        #region Properties

        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        public float Width
        {
            get { return width; }
            set { width = value; }
        }
        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Setting Left moves the left edge and keeps Right fixed, so Width changes.
        /// </summary>
        public float Left
        {
            get { return x; }
            set
            {
                width = Right - value;
                x = value;
            }
        }
        /// <summary>
        /// Setting Right keeps X fixed and changes only Width.
        /// </summary>
        public float Right
        {
            get { return x + width; }
            set { width = value - x; }
        }
        /// <summary>
        /// Setting Top moves the top edge and keeps Bottom fixed, so Height changes.
        /// </summary>
        public float Top
        {
            get { return y; }
            set
            {
                height = Bottom - value;
                y = value;
            }
        }
        /// <summary>
        /// Setting Bottom keeps Y fixed and changes only Height.
        /// </summary>
        public float Bottom
        {
            get { return y + height; }
            set { height = value - y; }
        }

        public PointF Location
        {
            get { return new PointF(x, y); }
        }
        public SizeF Size
        {
            get { return new SizeF(width, height); }
        }
        public PointF Center
        {
            get { return new PointF(x + width / 2, y + height / 2); }
        }

        #endregion

        #region Static Methods

        public static RectF FromLTRB(float left, float top, float right, float bottom)
        {
            return new RectF(left, top, right - left, bottom - top);
        }
        /// <summary>
        /// Grows the rectangle by <paramref name="x"/> on the left and right and by
        /// <paramref name="y"/> on the top and bottom.
        /// </summary>
        public static RectF Inflate(RectF r, float x, float y)
        {
            return new RectF(r.x - x, r.y - y, r.width + 2 * x, r.height + 2 * y);
        }

        public static XmlObjectReader XmlObjectReader
        {
            get
            {
                XmlObjectReader x = new XmlObjectReader();
                x.CheckTypeMatch += new TypeReaderRetBoolDelegate(RectF.xmlCheck);
                x.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(RectF.xmlRead);
                return x;
            }
        }
        public static XmlObjectWriter XmlObjectWriter
        {
            get
            {
                XmlObjectWriter x = new XmlObjectWriter();
                x.CheckTypeMatch += new TypeWriterRetBoolDelegate(RectF.xmlCheck);
                x.WriteToXml += new WriterNodeObjectDelegate(RectF.xmlWrite);
                return x;
            }
        }

        #endregion

        #region Operator Overloads

        public static bool operator ==(RectF a, RectF b)
        {
            return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        }
        public static bool operator !=(RectF a, RectF b) { return !(a == b); }

        public static implicit operator RectF(Rect r) { return r.ToRectF(); }

        #endregion

        #region Variables

        public static readonly RectF Empty = new RectF();

        private float x;
        private float y;
        private float width;
        private float height;

        #endregion

        private static bool xmlCheck(Type t, XmlDataReader reader)
        {
            return t == typeof(RectF);
        }
        /// <summary>
        /// Accepts the layouts Rect reads, tried in order: X/Y/Width/Height, then
        /// Left/Right/Top/Bottom, then Location/Size.
        /// </summary>
        private static object xmlRead(XmlDataReader r, XmlNode n, Type t)
        {
            RectF rect = new RectF();
            try
            {
                rect.X = (float)r.ReadObject(n, "X", typeof(float));
                rect.Y = (float)r.ReadObject(n, "Y", typeof(float));
                rect.Width = (float)r.ReadObject(n, "Width", typeof(float));
                rect.Height = (float)r.ReadObject(n, "Height", typeof(float));
            }
            catch
            {
                try
                {
                    rect.Left = (float)r.ReadObject(n, "Left", typeof(float));
                    rect.Right = (float)r.ReadObject(n, "Right", typeof(float));
                    rect.Top = (float)r.ReadObject(n, "Top", typeof(float));
                    rect.Bottom = (float)r.ReadObject(n, "Bottom", typeof(float));
                }
                catch
                {
                    try
                    {
                        rect = new RectF((PointF)r.ReadObject(n, "Location", typeof(PointF)),
                                         (SizeF)r.ReadObject(n, "Size", typeof(SizeF)));
                    }
                    catch
                    {
                        throw new XmlReadException("Cannot read RectF from XmlNode \"" + n.Name + "\".");
                    }
                }
            }
            return rect;
        }
        private static bool xmlCheck(Type t, XmlDataWriter writer)
        {
            return t == typeof(RectF);
        }
        private static void xmlWrite(XmlDataWriter w, XmlNode n, object o)
        {
            RectF rect = (RectF)o;
            // Only the X/Y/Width/Height layout is written.
            n.RemoveAll();
            w.WriteObject(n, "X", rect.X);
            w.WriteObject(n, "Y", rect.Y);
            w.WriteObject(n, "Width", rect.Width);
            w.WriteObject(n, "Height", rect.Height);
        }
    }
}
