/*
 * Holds the shared services and appearance values that controls read when they are built. The
 * services are the renderer, input devices, timer, sound player and cursor manager. The appearance
 * values are pictures, text styles, cursors, sizes and nested settings for each kind of control.
 * Label and Scrollbar read the four-entry arrays by index: Scrollbar takes entry i for its text
 * renderer i, and Label takes entry 0. Settings can be cloned, and read from or written to XML
 * either through XmlFile or through the reader and writer objects exposed as static properties.
 */
using System;
using System.Drawing;
using TalteLin.Utilities;
using TalteLin.Utilities.Xml;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Time;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Cursors;
using TalteLin.Halfling.Text;

namespace TalteLin.Halfling.Gui {
	public class GuiSettings : ICloneable, ICopyable {

		// Miscellaneous stuff
		public IRenderer Renderer;
		public Refresher Refresher;
		public Mouse Mouse;
		public Keyboard Keyboard;
		public Timer Timer;
		public Squawker Squawker;
		public CursorManager CursorManager;
		public SizeF Scale;

		/// <summary>
		/// Explicit ICloneable implementation that forwards to the typed Clone, so callers holding
		/// a GuiSettings get a GuiSettings back without a cast.
		/// </summary>
		object ICloneable.Clone() {
			return this.Clone();
		}

		public GuiSettings Clone() {
			GuiSettings g = new GuiSettings();
			// The copy target is always a plain new GuiSettings, while the runtime type of this
			// instance is what gets passed to Copier.
			Copier.CopyObject(this, g, new Type[] { this.GetType() }, null, null);
			return g;
		}

		public void ReadXml(XmlFile file, string xpath) {
			file.FillObject(xpath, this, true, true);
		}
		public void ToXml(XmlFile file, string xpath) {
			file.DumpObject(xpath, this, true);
		}

		/// <summary>
		/// Builds a new instance and fills it from the node at xpath, the same way ReadXml fills an
		/// existing one.
		/// </summary>
		public static GuiSettings FromXml(XmlFile file, string xpath) {
			GuiSettings g = new GuiSettings();
			g.ReadXml(file, xpath);
			return g;
		}

		/// <summary>
		/// Each access builds a new reader with fresh handlers, and it claims only the exact
		/// GuiSettings type, so a subclass is not matched.
		/// </summary>
		public static XmlObjectReader XmlObjectReader {
			get {
				XmlObjectReader reader = new XmlObjectReader();
				reader.CheckTypeMatch += delegate (Type t, XmlDataReader r) {
					return t == typeof(GuiSettings);
				};
				reader.ReadFromXml += delegate (XmlDataReader r, System.Xml.XmlNode n, Type t) {
					GuiSettings g = new GuiSettings();
					XmlDataReader.FillObject(n, g, true, true, r);
					return g;
				};
				return reader;
			}
		}
		public static XmlObjectWriter XmlObjectWriter {
			get {
				XmlObjectWriter writer = new XmlObjectWriter();
				writer.CheckTypeMatch += delegate (Type t, XmlDataWriter w) {
					return t == typeof(GuiSettings);
				};
				writer.WriteToXml += delegate (XmlDataWriter w, System.Xml.XmlNode n, object o) {
					GuiSettings g = (GuiSettings)o;
					// XmlNode.RemoveAll clears the node's existing children and attributes first,
					// so the dump replaces the node's contents rather than adding to them.
					n.RemoveAll();
					XmlDataWriter.DumpObject(n, g, true, w);
				};
				return writer;
			}
		}


		// Pictures, Texts, and Fonts
		public IPicture[,] TilePicture = new IPicture[4, 9];
		/// <summary>
		/// Scrollbar builds text renderer i from entry i of each of these arrays and Label uses
		/// entry 0, so entries left at their defaults (null font, zero scale, default color) are
		/// what those controls get.
		/// </summary>
		public FontRenderer[] TextFont = new FontRenderer[4];
		public Color[] TextColor = new Color[4];
		public Color[] TextBackColor = new Color[4];
		public float[] TextXScale = new float[4];
		public float[] TextYScale = new float[4];
		public HAlignment[] TextHAlignment = new HAlignment[4];
		public VAlignment[] TextVAlignment = new VAlignment[4];
		public bool[] TextItalics = new bool[4];
		public bool[] TextUnderlined = new bool[4];
		public float[] TextXYRatio = new float[4];


		// Graphic Picture stuff
		public float BorderSizeLeft, BorderSizeRight, BorderSizeTop, BorderSizeBottom;
		/// <summary>
		/// These two flags are single values shared by every text renderer, unlike the per-index
		/// arrays above.
		/// </summary>
		public bool TextWrap, TextAutoScale;
		public int HoldIntervalInit, HoldIntervalNorm;

		// Button stuff
		public Cursor ButtonMouseOverCursor;
		public Sound ButtonMouseOverSound, ButtonClickSound;

		// Window stuff
		public float WindowTitleBarHeight;
		public Cursor WindowMoveCursor, WindowSizeTLCursor, WindowSizeTopCursor, WindowSizeTRCursor,
			WindowSizeLeftCursor, WindowSizeRightCursor, WindowSizeBLCursor, WindowSizeBottomCursor,
			WindowSizeBRCursor;
		public string WindowCloseText;
		public DrawFlags WindowCloseDrawFlags;
		/// <summary>
		/// Nested settings for sub-controls: HorizontalScrollbar hands its button settings to the
		/// PictureButton constructors, so those buttons use these rather than the outer settings.
		/// </summary>
		public GuiSettings WindowCloseGuiSettings;
		public IPicture[] WindowTitleBarPicture = new IPicture[4];
		public IPicture[] WindowClosePicture = new IPicture[4];

		// Vertical Scrollbar stuff
		public string VerticalScrollbarButtonLessText;
		public DrawFlags VerticalScrollbarButtonLessDrawFlags;
		public GuiSettings VerticalScrollbarButtonLessGuiSettings;
		public string VerticalScrollbarButtonMoreText;
		public DrawFlags VerticalScrollbarButtonMoreDrawFlags;
		public GuiSettings VerticalScrollbarButtonMoreGuiSettings;
		public Cursor VerticalScrollbarPaddleCursor;
		/// <summary>
		/// Scrollbar draws the paddle with entry paddleStateIndex of the paddle picture arrays, and
		/// that index is 0 or 3 when static drawing is on.
		/// </summary>
		public IPicture[] VerticalScrollbarButtonLessPicture = new IPicture[4];
		public IPicture[] VerticalScrollbarButtonMorePicture = new IPicture[4];
		public IPicture[] VerticalScrollbarPaddlePicture = new IPicture[4];

		// Horizontal Scrollbar stuff
		public IPicture[] HorizontalScrollbarButtonLessPicture = new IPicture[4];
		public DrawFlags HorizontalScrollbarButtonLessDrawFlags;
		public GuiSettings HorizontalScrollbarButtonLessGuiSettings;
		public string HorizontalScrollbarButtonLessText = "";
		public IPicture[] HorizontalScrollbarButtonMorePicture = new IPicture[4];
		public DrawFlags HorizontalScrollbarButtonMoreDrawFlags;
		public GuiSettings HorizontalScrollbarButtonMoreGuiSettings;
		public string HorizontalScrollbarButtonMoreText = "";
		public IPicture[] HorizontalScrollbarPaddlePicture = new IPicture[4];
		/// <summary>
		/// The paddle cursors are set while the paddle is hovered or held down.
		/// </summary>
		public Cursor HorizontalScrollbarPaddleCursor;

		// ListBox stuff
		public GuiSettings ListBoxScrollbarGuiSettings;
		public float ListBoxScrollbarSize;
		public DrawFlags ListBoxScrollbarDrawFlags;
		public bool ListBoxScrollbarHoldable;
		public int ListBoxScrollbarIncrementCount;
		public SizeF ListBoxItemSize;

		// ListDropper stuff
		public IPicture[] ListDropperButtonShowPicture = new IPicture[4];
		public IPicture[] ListDropperButtonHidePicture = new IPicture[4];

		// CheckButton and RadioButton stuff
		public IPicture[] CheckButtonSelectedPicture = new IPicture[4];
		public IPicture[] CheckButtonDeselectedPicture = new IPicture[4];

	}
}
