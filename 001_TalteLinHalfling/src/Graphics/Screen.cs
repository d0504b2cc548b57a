/*
 * Stores display settings (windowed mode, the full-screen ScreenMode and vertical sync) and maps
 * them to and from XML. Each get of the reader and writer properties builds a new handler wired to
 * the private callbacks. xmlWrite clears the node and writes three named children, which xmlRead
 * reads back by the same names.
 */
using System;
using System.Drawing;
using System.Xml;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Graphics {
	public struct Screen {
		public bool Windowed;
		public ScreenMode FullscreenMode;
		public bool VerticalSync;


		/// <summary>
		/// Writes this value into the given node, replacing the node's content.
		/// </summary>
		public void ToXml(XmlDataWriter writer, XmlNode node) {
			xmlWrite(writer, node, this);
		}
		public static Screen FromXml(XmlDataReader reader, XmlNode node) {
			return (Screen)xmlRead(reader, node, typeof(Screen));
		}
		public static XmlObjectReader XmlObjectReader {
			get {
				XmlObjectReader xor = new XmlObjectReader();
				xor.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
				xor.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return xor;
			}
		}
		public static XmlObjectWriter XmlObjectWriter {
			get {
				XmlObjectWriter xow = new XmlObjectWriter();
				xow.CheckTypeMatch += new TypeWriterRetBoolDelegate(xmlCheck);
				xow.WriteToXml += new WriterNodeObjectDelegate(xmlWrite);
				return xow;
			}
		}
		/// <summary>
		/// The two xmlCheck overloads differ only in their second parameter, so each one matches
		/// its reader or writer delegate type.
		/// </summary>
		private static bool xmlCheck(Type t, XmlDataReader reader) {
			return t == typeof(Screen);
		}
		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) {
			return new Screen {
				Windowed = (bool)r.ReadObject(n, "Windowed", typeof(bool)),
				FullscreenMode = (ScreenMode)r.ReadObject(n, "FullscreenMode", typeof(ScreenMode)),
				VerticalSync = (bool)r.ReadObject(n, "VerticalSync", typeof(bool))
			};
		}
		private static bool xmlCheck(Type t, XmlDataWriter writer) {
			return t == typeof(Screen);
		}
		private static void xmlWrite(XmlDataWriter w, XmlNode n, object o) {
			Screen s = (Screen)o;
			n.RemoveAll();

			w.WriteObject(n, "Windowed", s.Windowed);
			w.WriteObject(n, "FullscreenMode", s.FullscreenMode);
			w.WriteObject(n, "VerticalSync", s.VerticalSync);
		}
	}
}
