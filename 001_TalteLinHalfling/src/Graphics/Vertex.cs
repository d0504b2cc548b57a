using System;
using System.Xml;
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Graphics {
	/// <summary>
	/// A vertex struct.
	/// </summary>
	public struct Vertex {
		/// <summary>
		/// Position of the vertex.
		/// </summary>
		public Vector3D Pos;

		/// <summary>
		/// An integer-encoded vertex color.
		/// </summary>
		public int IntCol;

		/// <summary>
		/// Vertex color.
		/// </summary>
		public Color Col {
			// The color is stored packed as one ARGB integer, so reading Col builds a fresh Color
			// every time, and a named color comes back as a plain ARGB value.
			get { return Color.FromArgb(IntCol); }
			set { IntCol = value.ToArgb(); }
		}

		/// <summary>
		/// Texture coordinates of the vertex.
		/// </summary>
		public Vector2D Tex;

		/// <summary>
		/// Stores itself to Xml.
		/// </summary>
		/// <param name="writer">XmlDataWriter.</param>
		/// <param name="node">XmlNode.</param>
		public void ToXml(XmlDataWriter writer, XmlNode node) {
			// This shares the same routine the XmlObjectWriter uses, so a vertex saved either way
			// ends up with identical child entries.
			xmlWrite(writer, node, this);
		}

		/// <summary>
		/// Restores itself from Xml.
		/// </summary>
		/// <param name="reader">XmlDataReader.</param>
		/// <param name="node">XmlNode.</param>
		/// <returns>Restored Vertex.</returns>
		public static Vertex FromXml(XmlDataReader reader, XmlNode node) {
			return (Vertex)xmlRead(reader, node, typeof(Vertex));
		}

		/// <summary>
		/// Xml object reader.
		/// </summary>
		public static XmlObjectReader XmlObjectReader {
			get {
				// Each get builds a new reader with its handlers attached, so callers never share
				// one instance.
				XmlObjectReader r = new XmlObjectReader();
				r.CheckTypeMatch += xmlCheck;
				r.ReadFromXml += xmlRead;
				return r;
			}
		}

		/// <summary>
		/// Xml object writer.
		/// </summary>
		public static XmlObjectWriter XmlObjectWriter {
			get {
				XmlObjectWriter w = new XmlObjectWriter();
				w.CheckTypeMatch += xmlCheck;
				w.WriteToXml += xmlWrite;
				return w;
			}
		}

		private static bool xmlCheck(Type t, XmlDataReader reader) {
			return t == typeof(Vertex);
		}

		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) {
			Vertex v = new Vertex();
			// The field names X, Y, Z, C, U and V have to match the names used in xmlWrite, or
			// saved data will fail to load back.
			v.Pos.X = (float)r.ReadObject(n, "X", typeof(float));
			v.Pos.Y = (float)r.ReadObject(n, "Y", typeof(float));
			v.Pos.Z = (float)r.ReadObject(n, "Z", typeof(float));
			v.Col = (Color)r.ReadObject(n, "C", typeof(Color));
			v.Tex.X = (float)r.ReadObject(n, "U", typeof(float));
			v.Tex.Y = (float)r.ReadObject(n, "V", typeof(float));
			return v;
		}

		private static bool xmlCheck(Type t, XmlDataWriter writer) {
			return t == typeof(Vertex);
		}

		private static void xmlWrite(XmlDataWriter w, XmlNode n, object o) {
			Vertex v = (Vertex)o;
			// Clearing the node first means writing onto an existing node replaces its old
			// contents rather than adding duplicate entries.
			n.RemoveAll();
			w.WriteObject(n, "X", v.Pos.X);
			w.WriteObject(n, "Y", v.Pos.Y);
			w.WriteObject(n, "Z", v.Pos.Z);
			w.WriteObject(n, "C", v.Col);
			w.WriteObject(n, "U", v.Tex.X);
			w.WriteObject(n, "V", v.Tex.Y);
		}
	}
}
