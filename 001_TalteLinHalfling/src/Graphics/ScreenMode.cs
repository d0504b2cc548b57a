/*
 * Describes one display mode by pixel size, color depth and refresh rate, and orders modes for
 * sorting. It also serializes to XML the same way Screen does, using Size, ColorDepth and
 * RefreshRate as child names.
 */
using System;
using System.Drawing;
using System.Xml;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Graphics {
	public struct ScreenMode : IComparable {
		public Size Size;
		public int ColorDepth;
		public int RefreshRate;

		public override string ToString() {
			// For example, 1024x768 at 32 bits and 60 Hz prints as "1024 x 768 x 32 (60 hertz)".
			return Size.Width + " x " + Size.Height + " x " + ColorDepth + " (" + RefreshRate + " hertz)";
		}

		public void ToXml(XmlDataWriter writer, XmlNode node) {
			xmlWrite(writer, node, this);
		}
		/// <summary>
		/// Compares width, then height, then color depth, then refresh rate, stopping at the first
		/// difference: 1024x768x16 sorts before 1024x768x32, and 800x600 at 85 Hz sorts before
		/// 1024x768 at 60 Hz. The unboxing cast throws when obj is null or not a ScreenMode.
		/// </summary>
		public int CompareTo(object obj) {
			ScreenMode sm = (ScreenMode)obj;
			if(this.Size.Width > sm.Size.Width) {
				return 1;
			} else if(this.Size.Width < sm.Size.Width) {
				return -1;
			}
			if(this.Size.Height > sm.Size.Height) {
				return 1;
			} else if(this.Size.Height < sm.Size.Height) {
				return -1;
			}
			if(this.ColorDepth > sm.ColorDepth) {
				return 1;
			} else if(this.ColorDepth < sm.ColorDepth) {
				return -1;
			}
			if(this.RefreshRate > sm.RefreshRate) {
				return 1;
			} else if(this.RefreshRate < sm.RefreshRate) {
				return -1;
			}
			return 0;
		}
		public static ScreenMode FromXml(XmlDataReader reader, XmlNode node) {
			return (ScreenMode)xmlRead(reader, node, typeof(ScreenMode));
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
		private static bool xmlCheck(Type t, XmlDataReader reader) {
			return t == typeof(ScreenMode);
		}
		private static object xmlRead(XmlDataReader r, XmlNode n, Type t) {
			return new ScreenMode {
				Size = (Size)r.ReadObject(n, "Size", typeof(Size)),
				ColorDepth = (int)r.ReadObject(n, "ColorDepth", typeof(int)),
				RefreshRate = (int)r.ReadObject(n, "RefreshRate", typeof(int))
			};
		}
		private static bool xmlCheck(Type t, XmlDataWriter writer) {
			return t == typeof(ScreenMode);
		}
		private static void xmlWrite(XmlDataWriter w, XmlNode n, object o) {
			ScreenMode sm = (ScreenMode)o;
			// The three child names written here must match the names xmlRead asks for.
			n.RemoveAll();

			w.WriteObject(n, "Size", sm.Size);
			w.WriteObject(n, "ColorDepth", sm.ColorDepth);
			w.WriteObject(n, "RefreshRate", sm.RefreshRate);
		}
	}
}
