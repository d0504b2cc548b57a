using System;
using System.Linq;
using System.Drawing;
using TalteLin.Utilities.Xml;
using System.Xml;

namespace TalteLin.Halfling.Geometry
{
    /// <summary>
    /// Mutable 3D float vector with public fields.
    /// </summary>
    public struct Vector3D
    {
        #region Vector Methods

        /// <summary>
        /// Returns <paramref name="v1"/> + <paramref name="v2"/>.
        /// </summary>
        public static Vector3D Sum(Vector3D v1, Vector3D v2)
        {
            return new Vector3D { X = v1.X + v2.X, Y = v1.Y + v2.Y, Z = v1.Z  + v2.Z };
        }
        /// <summary>
        /// Returns <paramref name="v1"/> - <paramref name="v2"/>.
        /// </summary>
        public static Vector3D Difference(Vector3D v1, Vector3D v2)
        {
            return Vector3D.Sum(v1, v2.Negate());
        }
        /// <summary>
        /// Returns the cross product of <paramref name="v1"/> and <paramref name="v2"/>.
        /// </summary>
        public static Vector3D CrossProduct(Vector3D v1, Vector3D v2)
        {
            // Right-handed cross product. Example: (1,0,0)×(0,1,0) gives (0,0,1). Swapping the
            // arguments negates the result.
            return new Vector3D
            {
                X = v1.Y * v2.Z - v2.Y * v1.Z,
                Y = v1.Z * v2.X - v2.Z * v1.X,
                Z = v1.X * v2.Y - v2.X * v1.Y
            };
        }
        /// <summary>
        /// Returns the dot product of <paramref name="v1"/> and <paramref name="v2"/>.
        /// </summary>
        public static float DotProduct(Vector3D v1, Vector3D v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
        }
        /// <summary>
        /// Returns a normalized version of this vector (Unit vector with matching direction).
        /// </summary>
        public Vector3D Normalize()
        {
            // A zero vector yields NaN in every component.
            float magnitude = Magnitude;
            return new Vector3D { X = this.X / magnitude, Y = this.Y / magnitude, Z = this.Z / magnitude };
        }
        /// <summary>
        /// Returns a vector pointing in the opposite direction.
        /// </summary>
        public Vector3D Negate()
        {
            return new Vector3D { X = -X, Y = -Y, Z = -Z };
        }
        /// <summary>
        /// Converts this vector to an array.
        /// </summary>
        public float[] ToArray()
        {
            // Four slots in homogeneous point form, with W fixed at 1.
            float[] a = new float[4];
            a[0] = X;
            a[1] = Y;
            a[2] = Z;
            a[3] = 1;
            return a;
        }
        /// <summary>
        /// Converts the vector to a human-readable string.
        /// </summary>
        public override string ToString()
        {
            return "{X=" + X + ",Y=" + Y + ",Z=" + Z + "}";
        }

        #region Xml Conversion

        /// <summary>
        /// Part of the serialization process. Serializes the object to <paramref name="node"/> using <paramref name="writer"/>.
        /// </summary>
        public void ToXml(XmlDataWriter writer, XmlNode node)
        {
            Vector3D.xmlWrite(writer, node, this);
        }

        #endregion

        #endregion

        #region Static Methods

        public static XmlObjectReader XmlObjectReader
        {
            get
            {
                XmlObjectReader x = new XmlObjectReader();
                x.CheckTypeMatch += new TypeReaderRetBoolDelegate(Vector3D.xmlCheck);
                x.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(Vector3D.xmlRead);
                return x;
            }
        }
        public static XmlObjectWriter XmlObjectWriter
        {
            get
            {
                XmlObjectWriter x = new XmlObjectWriter();
                x.CheckTypeMatch += new TypeWriterRetBoolDelegate(Vector3D.xmlCheck);
                x.WriteToXml += new WriterNodeObjectDelegate(Vector3D.xmlWrite);
                return x;
            }
        }

        /// <summary>
        /// Part of the serialization process. Deserializes an object from <paramref name="node"/> using <paramref name="reader"/>.
        /// </summary>
        public static Vector3D FromXml(XmlDataReader reader, XmlNode node)
        {
            return (Vector3D)Vector3D.xmlRead(reader, node, typeof(Vector3D));
        }

        #endregion
        #region Xml Methods

        private static bool xmlCheck(Type t, XmlDataReader reader)
        {
            return t == typeof(Vector3D);
        }
        private static object xmlRead(XmlDataReader r, XmlNode n, Type t)
        {
            // X, Y and Z are all required, with no fallback.
            return new Vector3D
            {
                X = (float)r.ReadObject(n, "X", typeof(float)),
                Y = (float)r.ReadObject(n, "Y", typeof(float)),
                Z = (float)r.ReadObject(n, "Z", typeof(float))
            };
        }

        private static bool xmlCheck(Type t, XmlDataWriter writer)
        {
            return t == typeof(Vector3D);
        }
        private static void xmlWrite(XmlDataWriter w, XmlNode n, object o)
        {
            Vector3D v = (Vector3D)o;
            // Existing content of the node is removed before writing.
            n.RemoveAll();
            w.WriteObject(n, "X", v.X);
            w.WriteObject(n, "Y", v.Y);
            w.WriteObject(n, "Z", v.Z);
        }

        #endregion
        #region Variables

        public float X, Y, Z;
        public static readonly Vector3D Empty = new Vector3D();

        #endregion
        #region Indices and Properties

        /// <summary>
        /// Designed for cases where a vector must be converted to an array and only one value is needed.
        /// </summary>
        public float this[int index]
        {
            get
            {
                // Allocates an array on each access. Index 3 always returns 1.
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
                return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            }
        }

        #endregion
        #region Conversion Operators

        public static Vector3D operator +(Vector3D v1, Vector3D v2) { return Vector3D.Sum(v1, v2); }
        public static Vector3D operator -(Vector3D v1, Vector3D v2) { return Vector3D.Difference(v1, v2); }
        public static Vector3D operator -(Vector3D v) { return v.Negate(); }
        /// <summary>
        /// Here * means the cross product, not the dot product or component-wise multiplication.
        /// </summary>
        public static Vector3D operator *(Vector3D v1, Vector3D v2) { return Vector3D.CrossProduct(v1, v2); }

        // scale
        public static Vector3D operator *(Vector3D v, float f) { return new Vector3D(v.X * f, v.Y * f, v.Z * f); }
        public static Vector3D operator *(float f, Vector3D v) { return new Vector3D(v.X * f, v.Y * f, v.Z * f); }
        public static Vector3D operator /(Vector3D v, float f) { return new Vector3D(v.X / f, v.Y / f, v.Z / f); }
        /// <summary>
        /// This divides f by each of the vector's components.
        /// </summary>
        public static Vector3D operator /(float f, Vector3D v) { return new Vector3D(f / v.X, f / v.Y, f / v.Z); }

        /// <summary>
        /// Explicit because Z is discarded.
        /// </summary>
        public static explicit operator Vector2D(Vector3D v) { return new Vector2D(v.X, v.Y); }
        /// <summary>
        /// Implicit widening that sets Z to 0.
        /// </summary>
        public static implicit operator Vector3D(Vector2D v) { return new Vector3D(v.X, v.Y, 0); }

        #endregion
        #region Constructors

        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// Reads only the first three elements. The array needs at least three.
        /// </summary>
        public Vector3D(int[] array)
        {
            X = array[0];
            Y = array[1];
            Z = array[2];
        }
        public Vector3D(Vector2D v, float Z)
        {
            X = v.X;
            Y = v.Y;
            this.Z = Z;
        }
        public Vector3D(PointF p, float Z)
        {
            X = p.X;
            Y = p.Y;
            this.Z = Z;
        }
        public Vector3D(SizeF s, float Z)
        {
            X = s.Width;
            Y = s.Height;
            this.Z = Z;
        }

        #endregion
    }
}
