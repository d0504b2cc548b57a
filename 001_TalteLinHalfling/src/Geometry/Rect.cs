/*
 * Stores an integer rectangle as a mutable value type and moves it between System.Drawing types,
 * edge coordinates and XML. The geometry tests, ToString and the static Inflate, Intersect and
 * Union all convert to Rectangle first. Where a rectangle comes back, it is converted back through
 * the implicit operators, so those results follow Rectangle's rules. Edge setters keep the
 * opposite edge fixed by rewriting width or height. On the XML side, xmlWrite always emits X, Y,
 * Width and Height, while xmlRead accepts that layout or two fallback layouts.
 */
using System;
using System.Drawing;
using System.Xml;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Geometry
{
    public struct Rect
    {
        #region Creation

        public Rect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
        public Rect(Point p, Size s)
        {
            x = p.X;
            y = p.Y;
            width = s.Width;
            height = s.Height;
        }
        public Rect(Rectangle r)
        {
            x = r.X;
            y = r.Y;
            width = r.Width;
            height = r.Height;
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            // ValueType equality compares the four int fields, so two rects are equal only when X,
            // Y, Width and Height all match; == and != rely on this.
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Checks if the rectangle equals <see cref="Empty"/>.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Empty is the all-zero default, so a zero-size rect at (3, 4) does not count as
                // empty here.
                return Equals(Empty);
            }
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Converts to <see cref="Rectangle"/>.
        /// </summary>
        public Rectangle ToRectangle()
        {
            return new Rectangle(x, y, width, height);
        }
        /// <summary>
        /// Converts to <see cref="RectangleF"/>.
        /// </summary>
        public RectangleF ToRectangleF()
        {
            return new RectangleF(x, y, width, height);
        }
        /// <summary>
        /// Converts to <see cref="RectF"/>
        /// </summary>
        public RectF ToRectF()
        {
            return new RectF(x, y, width, height);
        }

        #endregion

        #region String Conversion

        /// <summary>
        /// Converts the rectangle to a human-readable string.
        /// </summary>
        public override string ToString()
        {
            return ToRectangle().ToString();
        }

        /// <summary>
        /// Checks if <paramref name="p"/> is contained within the rectangle.
        /// </summary>
        public bool Contains(Point p)
        {
            return ToRectangle().Contains(p);
        }
        /// <summary>
        /// Checks if the point <paramref name="x"/>,<paramref name="y"/> is contained within the rectangle.
        /// </summary>
        public bool Contains(int x, int y)
        {
            return ToRectangle().Contains(x, y);
        }
        /// <summary>
        /// Checks if <paramref name="r"/> is entirely contained within the rectangle.
        /// </summary>
        public bool Contains(Rect r)
        {
            // The argument converts implicitly to Rectangle, and edges that touch from inside
            // still count, so (0,0,10,10) contains (5,5,5,5).
            return ToRectangle().Contains(r);
        }
        /// <summary>
        /// Checks if any part of <paramref name="r"/> is contained within the rectangle.
        /// </summary>
        public bool IntersectsWith(Rect r)
        {
            return ToRectangle().IntersectsWith(r);
        }

        #endregion

        #region Xml Conversion

        /// <summary>
        /// Part of the serialization process. Serializes the object to <paramref name="node"/> using <paramref name="writer"/>.
        /// </summary>
        public void ToXml(XmlDataWriter writer, XmlNode node)
        {
            Rect.xmlWrite(writer, node, this);
        }

        #endregion

        #region Properties

        public int X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }
        public int Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public int Left
        {
            get
            {
                return x;
            }
            set
            {
                // Width comes from the current Right before x moves, which keeps the right edge
                // fixed. With x=10 and width=20, setting Left=15 gives width 15 and x 15, and
                // Right stays 30. Swapping the two lines would shift the right edge instead.
                width = Right - value;

                x = value;
            }
        }
        public int Right
        {
            get
            {
                return x + width;
            }
            set
            {
                // Only width changes, so the left edge stays put; a value left of x gives a
                // negative width.
                width = value - x;
            }
        }
        public int Top
        {
            get
            {
                return y;
            }
            set
            {
                // Same order rule as Left: height is taken from the old Bottom before y moves.
                height = Bottom - value;

                y = value;
            }
        }
        public int Bottom
        {
            get
            {
                return y + height;
            }
            set
            {
                height = value - y;
            }
        }

        public Point Location
        {
            get
            {
                return new Point(x, y);
            }
            set
            {
                x = value.X;
                y = value.Y;
            }
        }
        public Size Size
        {
            get
            {
                return new Size(width, height);
            }
            set
            {
                width = value.Width;
                height = value.Height;
            }
        }

        public Point Center
        {
            get
            {
                // Integer division truncates, so a width of 5 puts the center 2 past x rather than
                // 2.5.
                return new Point(x + width / 2, y + height / 2);
            }
            set
            {
                // Uses the same halves as the getter, so reading Center after setting it returns
                // the value set.
                x = value.X - width / 2;
                y = value.Y - height / 2;
            }
        }

        #endregion

        #region Static Methods and Properties

        public static Rect FromLTRB(int left, int top, int right, int bottom)
        {
            // Initializers run in order on a zeroed rect, and Left and Top must come before Right
            // and Bottom. For left 5, right 25, Left first gives width -5 and x 5, then Right sets
            // width to 25 - 5 = 20.
            return new Rect { Left = left, Top = top, Right = right, Bottom = bottom };
        }
        public static Rect Inflate(Rect r, int x, int y)
        {
            // Adds x to each side, so width grows by 2*x and the left edge moves left by x.
            return Rectangle.Inflate(r, x, y);
        }
        public static Rect Inflate(Rect r, Size s)
        {
            return Rectangle.Inflate(r, s.Width, s.Height);
        }
        public static Rect Intersect(Rect r1, Rect r2)
        {
            // When the two rects do not overlap, Rectangle.Intersect yields an all-zero rectangle,
            // which then reads as IsEmpty.
            return Rectangle.Intersect(r1, r2);
        }
        public static Rect Union(Rect r1, Rect r2)
        {
            return Rectangle.Union(r1, r2);
        }

        public static XmlObjectReader XmlObjectReader
        {
            get
            {
                // Each get builds a fresh reader; the delegate type picks the xmlCheck overload
                // that takes an XmlDataReader.
                XmlObjectReader x = new XmlObjectReader();
                x.CheckTypeMatch += new TypeReaderRetBoolDelegate(Rect.xmlCheck);
                x.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(Rect.xmlRead);
                return x;
            }
        }
        public static XmlObjectWriter XmlObjectWriter
        {
            get
            {
                XmlObjectWriter x = new XmlObjectWriter();
                x.CheckTypeMatch += new TypeWriterRetBoolDelegate(Rect.xmlCheck);
                x.WriteToXml += new WriterNodeObjectDelegate(Rect.xmlWrite);
                return x;
            }
        }
        public static Rect FromXml(XmlDataReader reader, XmlNode node)
        {
            return (Rect)Rect.xmlRead(reader, node, typeof(Rect));
        }

        #endregion

        #region Operator Overloads

        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

        public static implicit operator Rectangle(Rect r) { return r.ToRectangle(); }
        public static implicit operator RectangleF(Rect r) { return r.ToRectangleF(); }
        public static implicit operator Rect(Rectangle r) { return new Rect(r); }
        /// <summary>
        /// Truncate drops fractions toward zero on X, Y, Width and Height, so 1.7 becomes 1 and
        /// -1.7 becomes -1.
        /// </summary>
        public static explicit operator Rect(RectangleF r) { return new Rect(Rectangle.Truncate(r)); }

        #endregion

        #region Variables

        public static readonly Rect Empty = new Rect();
        /// <summary>
        /// Anchored at the origin so that Right and Bottom equal int.MaxValue.
        /// </summary>
        public static readonly Rect Full = new Rect(0, 0, int.MaxValue, int.MaxValue);

        private int x;
        private int y;
        private int width;
        private int height;

        #endregion

        private static bool xmlCheck(Type t, XmlDataReader reader)
        {
            return t == typeof(Rect);
        }
        private static object xmlRead(XmlDataReader r, XmlNode n, Type t)
        {
            // A failed layout may leave some fields set, but each later layout assigns every value
            // again.
            Rect rect = new Rect();
            try
            {
                rect.X = (int)r.ReadObject(n, "X", typeof(int));
                rect.Y = (int)r.ReadObject(n, "Y", typeof(int));
                rect.Width = (int)r.ReadObject(n, "Width", typeof(int));
                rect.Height = (int)r.ReadObject(n, "Height", typeof(int));
            }
            catch
            {
                // Any exception from the first layout, such as a missing element or a bad cast,
                // falls through to edge coordinates. Left is read before Right and Top before
                // Bottom, so the setters end with width = Right - Left and height = Bottom - Top.
                try
                {
                    rect.Left = (int)r.ReadObject(n, "Left", typeof(int));
                    rect.Right = (int)r.ReadObject(n, "Right", typeof(int));
                    rect.Top = (int)r.ReadObject(n, "Top", typeof(int));
                    rect.Bottom = (int)r.ReadObject(n, "Bottom", typeof(int));
                }
                catch
                {
                    try
                    {
                        rect.Location = (Point)r.ReadObject(n, "Location", typeof(Point));
                        rect.Size = (Size)r.ReadObject(n, "Size", typeof(Size));
                    }
                    catch
                    {
                        // Reached only when all three layouts fail; the message names the node so
                        // the bad element can be found.
                        throw new XmlReadException("Cannot read Rect from XmlNode \"" + n.Name + "\".");
                    }
                }
            }
            return rect;
        }
        private static bool xmlCheck(Type t, XmlDataWriter writer)
        {
            return t == typeof(Rect);
        }
        private static void xmlWrite(XmlDataWriter w, XmlNode n, object o)
        {
            Rect rect = (Rect)o;
            // Clearing the node first means rewriting it replaces its values instead of adding
            // duplicate children.
            n.RemoveAll();
            w.WriteObject(n, "X", rect.X);
            w.WriteObject(n, "Y", rect.Y);
            w.WriteObject(n, "Width", rect.Width);
            w.WriteObject(n, "Height", rect.Height);
        }
    }
}
