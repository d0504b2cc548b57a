using System;
using System.Linq;
using System.Drawing;
using TalteLin.Utilities.Xml;
using System.Xml;

namespace TalteLin.Halfling.Geometry
{
    /// <summary>
    /// Mutable 2D float vector with public fields.
    /// </summary>
    public struct Vector2D
    {
        #region Vector Methods

        /// <summary>
        /// Returns <paramref name="v1"/> + <paramref name="v2"/>.
        /// </summary>
        public static Vector2D Sum(Vector2D v1, Vector2D v2)
        {
            return new Vector2D { X = v1.X + v2.X, Y = v1.Y + v2.Y };
        }
        /// <summary>
        /// Returns <paramref name="v1"/> - <paramref name="v2"/>.
        /// </summary>
        public static Vector2D Difference(Vector2D v1, Vector2D v2)
        {
            // Subtraction is computed as v1 plus the negation of v2.
            return Vector2D.Sum(v1, v2.Negate());
        }
        /// <summary>
        /// Gets the dot product of <paramref name="v1"/> and <paramref name="v2"/>.
        /// </summary>
        public static float DotProduct(Vector2D v1, Vector2D v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }
        /// <summary>
        /// Returns a normalized version of this vector (Unit vector with matching direction).
        /// </summary>
        public Vector2D Normalize()
        {
            // A zero vector has magnitude 0, so every component becomes NaN from 0/0.
            float magnitude = Magnitude;
            return new Vector2D { X = this.X / magnitude, Y = this.Y / magnitude };
        }
        /// <summary>
        /// Returns a vector pointing in the opposite direction.
        /// </summary>
        public Vector2D Negate()
        {
            return new Vector2D { X = -X, Y = -Y };
        }
        /// <summary>
        /// Converts this vector to an array.
        /// </summary>
        public float[] ToArray()
        {
            // Always four slots in homogeneous form: X, Y, 0, 1. Slot 2 stays at its default of
            // zero.
            float[] a = new float[4];
            a[0] = X;
            a[1] = Y;
            a[3] = 1;
            return a;
        }
        /// <summary>
        /// Converts the vector to a human-readable string.
        /// </summary>
        public override string ToString()
        {
            return "{X=" + X + ",Y=" + Y + "}";
        }

        #region Xml Conversion

        /// <summary>
        /// Part of the serialization process. Serializes the object to <paramref name="node"/> using <paramref name="writer"/>.
        /// </summary>
        public void ToXml(XmlDataWriter writer, XmlNode node)
        {
            Vector2D.xmlWrite(writer, node, this);
        }

        #endregion

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates a unit vector representing the angle <paramref name="a"/>.
        /// </summary>
        public static Vector2D FromAngle(Angle a) 
        {
            // Sin goes to X and Cos goes to Y, so angle zero points along +Y. This relies on Angle
            // converting to double for Math.
            return new Vector2D
            {
                X = (float)Math.Sin(a),
                Y = (float)Math.Cos(a)
            };
        }

        public static XmlObjectReader XmlObjectReader
        {
            get
            {
                XmlObjectReader x = new XmlObjectReader();
                x.CheckTypeMatch += new TypeReaderRetBoolDelegate(Vector2D.xmlCheck);
                x.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(Vector2D.xmlRead);
                return x;
            }
        }
        public static XmlObjectWriter XmlObjectWriter
        {
            get
            {
                XmlObjectWriter x = new XmlObjectWriter();
                x.CheckTypeMatch += new TypeWriterRetBoolDelegate(Vector2D.xmlCheck);
                x.WriteToXml += new WriterNodeObjectDelegate(Vector2D.xmlWrite);
                return x;
            }
        }

        /// <summary>
        /// Part of the serialization process. Deserializes an object from <paramref name="node"/> using <paramref name="reader"/>.
        /// </summary>
        public static Vector2D FromXml(XmlDataReader reader, XmlNode node)
        {
            return (Vector2D)Vector2D.xmlRead(reader, node, typeof(Vector2D));
        }

        #endregion
        #region Xml Methods

        private static bool xmlCheck(Type t, XmlDataReader reader)
        {
            return t == typeof(Vector2D);
        }
        private static object xmlRead(XmlDataReader r, XmlNode n, Type t)
        {
            // Both X and Y must be present. Unlike Rect, there is no fallback layout.
            return new Vector2D
            {
                X = (float)r.ReadObject(n, "X", typeof(float)),
                Y = (float)r.ReadObject(n, "Y", typeof(float))
            };
        }

        private static bool xmlCheck(Type t, XmlDataWriter writer)
        {
            return t == typeof(Vector2D);
        }
        private static void xmlWrite(XmlDataWriter w, XmlNode n, object o)
        {
            Vector2D v = (Vector2D)o;
            // Existing content of the node is removed before writing.
            n.RemoveAll();
            w.WriteObject(n, "X", v.X);
            w.WriteObject(n, "Y", v.Y);
        }

        #endregion
        #region Variables

        public float X, Y;
        public static readonly Vector2D Empty = new Vector2D();

        #endregion
        #region Indices and Properties

        /// <summary>
        /// Designed for cases where a vector must be converted to an array and only one value is needed.
        /// </summary>
        public float this[int index]
        {
            get
            {
                // Builds a new array on every access. Valid indices are 0 to 3, and index 2 always
                // returns 0.
                return ToArray()[index];
            }
        }
        /// <summary>
        /// Returns the magnitude of the vector.
        /// </summary>
        public float Magnitude
        {
            get
            {
                return (float)Math.Sqrt(X * X + Y * Y);
            }
        }
        /// <summary>
        /// Returns the angle represented by this vector.
        /// </summary>
        public Angle Angle
        {
            get
            {
                // The vector converts to PointF implicitly, so the angle is measured from the
                // origin to (X, Y).
                return Utilities.Math.PointsToAngle(new Point(0, 0), this);
            }
        }

        #endregion
        #region Conversion Operators

        public static Vector2D operator +(Vector2D v1, Vector2D v2) { return Vector2D.Sum(v1, v2); }
        public static Vector2D operator -(Vector2D v1, Vector2D v2) { return Vector2D.Difference(v1, v2); }
        public static Vector2D operator -(Vector2D v) { return v.Negate(); }

        // scale
        public static Vector2D operator *(Vector2D v, float f) { return new Vector2D(v.X * f, v.Y * f); }
        public static Vector2D operator *(float f, Vector2D v) { return new Vector2D(v.X * f, v.Y * f); }
        public static Vector2D operator /(Vector2D v, float f) { return new Vector2D(v.X / f, v.Y / f); }
        /// <summary>
        /// This divides f by each of the vector's components, so 2 / (4, 8) gives (0.5, 0.25).
        /// </summary>
        public static Vector2D operator /(float f, Vector2D v) { return new Vector2D(f / v.X, f / v.Y); }

        public static implicit operator Vector2D(PointF p) { return new Vector2D(p); }
        public static implicit operator Vector2D(SizeF s) { return new Vector2D(s); }

        public static implicit operator PointF(Vector2D v) { return new PointF(v.X, v.Y); }
        public static implicit operator SizeF(Vector2D v) { return new SizeF(v.X, v.Y); }

        #endregion
        #region Constructors

        public Vector2D(float x, float y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// Reads only the first two elements. The array needs at least two.
        /// </summary>
        public Vector2D(int[] array)
        {
            X = array[0];
            Y = array[1];
        }

        public Vector2D(PointF p)
        {
            X = p.X;
            Y = p.Y;
        }
        public Vector2D(SizeF s)
        {
            X = s.Width;
            Y = s.Height;
        }

        #endregion
    }
}
