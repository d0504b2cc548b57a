namespace TalteLin.Halfling.Graphics
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Xml;

    using TalteLin.Halfling;
    using TalteLin.Utilities.Xml;

    /// <summary>
    /// Gives an interface for a graphics interface object (such as DirectXDisplay).
    /// </summary>
    public abstract class Display : BaseRenderer, IImageCreator
    {
        /// <summary>
        /// One subscriber field for each display event; each is only written through the
        /// synchronized accessors below.
        /// </summary>
        private DisplayDelegate before_reset;
        private DisplayDelegate after_reset;
        private DisplayDelegate before_frame_begin;
        private DisplayDelegate after_frame_begin;
        private DisplayDelegate before_frame_end;
        private DisplayDelegate after_frame_end;

        #region Image Creator Interface

        /// <summary>
        /// Creates and returns an image from a filepath and colorKey.
        /// </summary>
        /// <param name="filename">filepath to load image from.</param>
        /// <param name="colorKey">
        /// The color in the image that will be transparent, based on alpha.
        /// </param>
        public abstract Image CreateImage(string filename, System.Drawing.Color colorKey);

        /// <summary>
        /// Creates and returns an image from a filepath, using Color.Magenta as a color key.
        /// </summary>
        /// <param name="filename">filepath to load image from.</param>
        public Image CreateImage(string filename)
        {
            // Magenta is the default color key; pixels of exactly that RGB become transparent.
            return CreateImage(filename, System.Drawing.Color.Magenta);
        }

        /// <summary>
        /// Creates and returns an image with a specified size.
        /// </summary>
        /// <param name="size">The size of the image to create.</param>
        public abstract Image CreateImage(System.Drawing.Size size);

        /// <summary>
        /// Creates an IPixelMap from the specified bitmap.
        /// </summary>
        /// <param name="bmp">The bitmap that the pixelmap uses as its backend storage.</param>
        public abstract Image CreateImage(System.Drawing.Bitmap bmp);

        #endregion

        #region RenderTarget Creator Interface

        /// <summary>
        /// Creates an instance of IRenderable with the specified size.
        /// </summary>
        /// <param name="size">The size of the RenderTarget to create.</param>
        public abstract RenderTarget CreateRenderTarget(Size size);

        #endregion

        #region TriangleBuffer Creator Interface

        /// <summary>
        /// Creates a new TriangleBuffer with the specified size.
        /// </summary>
        /// <param name="size">The size of the TriangleBuffer to create.</param>
        public abstract TriangleBuffer CreateTriangleBuffer(int size);

        #endregion

        #region Xml Nodes

        /// <summary>
        /// Creates and returns an image from an xml node.
        /// </summary>
        /// <param name="reader">Reader to use.</param>
        /// <param name="node">The xml node to load the image from.</param>
        /// <returns>The image created from the XML.</returns>
        public Image CreateImage(XmlDataReader reader, XmlNode node)
        {
            // The XML holds a filename, and the image is loaded from that file with the color key
            // of its ColorKey attribute, or else with magenta.
            return (Image)xmlRead(reader, node, typeof(Image));
        }

        /// <summary>
        /// Writes an image to an Xml node.
        /// </summary>
        /// <param name="image">Image object to write.</param>
        /// <param name="writer">Writer to use.</param>
        /// <param name="node">node to write to.</param>
        public void  WriteImage(Image image, XmlDataWriter writer, XmlNode node)
        {
            // Only the filename is written, so an image without a filename cannot be stored and
            // throws.
            xmlWrite(writer, node, image);
        }

        #endregion

        #region Display Members

        /// <summary>
        /// Begins a frame.
        /// </summary>
        public abstract void BeginFrame();

        /// <summary>
        /// Ends a frame.
        /// </summary>
        public abstract void EndFrame();

        /// <summary>
        /// Takes a screenshot and saves it to the specified filename.
        /// </summary>
        /// <param name="filename">The filename to save the screenshot as.</param>
        /// <returns>The filename of the screenshot that was taken.</returns>
        public abstract string SaveScreenShot(string filename);

        /// <summary>
        /// Takes a screenshot and saves it to the format specified. If the screenshot
        /// file exists, the filename is incremented until it doesn't exist.
        /// </summary>
        /// <param name="format">
        /// The filename with {0} where the number should go.
        /// </param>
        /// <returns>The filename of the screenshot that was taken.</returns>
        public string SaveNumberedScreenShot(string format)
        {
            // Numbering starts at 0, so with the format "shot{0}.png" the first free name from
            // shot0.png upward is used. The display may add ".bmp" to the name it saves, so a
            // number is taken when either name exists.
            int num = 0;
            while (true)
            {
                // The format must contain {0}; without it every attempt gives the same name and
                // the loop never finds a free one if that file exists.
                string fn = string.Format(format, num);
                if (!File.Exists(fn) && !File.Exists(fn + ".bmp"))
                {
                    // The file check and the save are separate steps, so another writer could
                    // create the file in between.
                    return SaveScreenShot(fn);
                }
                num++;
            }
        }

        /// <summary>
        /// The screen to change the display to.
        /// </summary>
        public abstract Screen Screen
        {
            get;
            set;
        }

        /// <summary>
        /// The resolution of the screen (resizes the window if it's not fullscreen).
        /// </summary>
        public abstract Size ScreenSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the size of the client window.
        /// </summary>
        public abstract Size DisplaySize
        {
            get;
        }

        /// <summary>
        /// Gets the current screen mode.
        /// </summary>
        public abstract ScreenMode ScreenMode { get; }

        /// <summary>
        /// Gets an array of available screen modes.
        /// </summary>
        public abstract ScreenMode[] ScreenModes { get; }

        /// <summary>
        /// Count of the objects that have been rendered this frame.
        /// </summary>
        public abstract int TriangleCount { get; }

        /// <summary>
        /// Gets debug information from the display.
        /// </summary>
        public abstract string DebugText { get; }

        /// <summary>
        /// Gets/sets wether the Z buffer should be written to during rendering.
        /// </summary>
        public abstract bool EnableZBufferWriting { get; set; }

        /// <summary>
        /// Gets/sets wether the Z buffer should be tested during rendering.
        /// </summary>
        /// <remarks>
        /// Note that the Z Buffer must be cleared every frame using this renderer.
        /// </remarks>
        public abstract bool EnableZBufferTesting { get; set; }

        /// <summary>
        /// The delegate that is used for the BeforeReset event.
        /// </summary>
        public event DisplayDelegate BeforeReset
        {
            // Synchronized locks on this instance, so concurrent subscribes and unsubscribes
            // cannot lose updates.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                before_reset += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                before_reset -= value;
            }
        }

        /// <summary>
        /// The delegate that is used for the AfterReset event.
        /// </summary>
        public event DisplayDelegate AfterReset
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                after_reset += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                after_reset -= value;
            }
        }

        /// <summary>
        /// The delegate that is used for the BeforeFrameBegin event.
        /// </summary>
        public event DisplayDelegate BeforeFrameBegin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                before_frame_begin += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                before_frame_begin -= value;
            }
        }

        /// <summary>
        /// The delegate that is used for the AfterFrameBegin event.
        /// </summary>
        public event DisplayDelegate AfterFrameBegin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                after_frame_begin += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                after_frame_begin -= value;
            }
        }
        /// <summary>
        /// The delegate that is used for the BeforeFrameEnd event.
        /// </summary>
        public event DisplayDelegate BeforeFrameEnd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                before_frame_end += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                before_frame_end -= value;
            }
        }

        /// <summary>
        /// The delegate that is used for the AfterFrameEnd event.
        /// </summary>
        public event DisplayDelegate AfterFrameEnd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                after_frame_end += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                after_frame_end -= value;
            }
        }

        /// <summary>
        /// Gets an instance of the class used to convert some form of Image object
        /// to and from an XmlNode.
        /// </summary>
        public XmlObjectReader XmlImageReader
        {
            get
            {
                // A new reader is built on each get, each one bound to this display, so loaded
                // images are created by this display.
                XmlObjectReader reader = new XmlObjectReader();
                // The type check limits the reader to Image; other types are left to other
                // readers.
                reader.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
                reader.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
                return reader;
            }
        }

        /// <summary>
        /// Gets an instance of the class used to convert some form of Image object
        /// to and from an XmlNode.
        /// </summary>
        public XmlObjectWriter XmlImageWriter
        {
            get
            {
                // A new writer is built on each get; it writes the image's filename and color key.
                XmlObjectWriter writer = new XmlObjectWriter();
                writer.CheckTypeMatch += new TypeWriterRetBoolDelegate(xmlCheck);
                writer.WriteToXml += new WriterNodeObjectDelegate(xmlWrite);
                return writer;
            }
        }

        #endregion

        /// <summary>
        /// Invokes the BeforeReset event (if it has subscribers).
        /// </summary>
        protected virtual void invokeBeforeReset()
        {
            // The delegate is null when nothing has subscribed, so it is checked before the call;
            // the other invokers follow the same pattern.
            if (before_reset != null)
                before_reset(this);
        }

        /// <summary>
        /// Invokes the AfterReset event (if it has subscribers).
        /// </summary>
        protected virtual void invokeAfterReset()
        {
            if (after_reset != null)
                after_reset(this);
        }

        /// <summary>
        /// Invokes the BeforeFrameBegin event (if it has subscribers).
        /// </summary>
        protected virtual void invokeBeforeFrameBegin()
        {
            if (before_frame_begin != null)
                before_frame_begin(this);
        }

        /// <summary>
        /// Invokes the AfterFrameBegin event (if it has subscribers).
        /// </summary>
        protected virtual void invokeAfterFrameBegin()
        {
            if (after_frame_begin != null)
                after_frame_begin(this);
        }

        /// <summary>
        /// Invokes the BeforeFrameEnd event (if it has subscribers).
        /// </summary>
        protected virtual void invokeBeforeFrameEnd()
        {
            if (before_frame_end != null)
                before_frame_end(this);
        }

        /// <summary>
        /// Invokes the AfterFrameEnd event (if it has subscribers).
        /// </summary>
        protected virtual void invokeAfterFrameEnd()
        {
            if (after_frame_end != null)
                after_frame_end(this);
        }

        #region Xml functions

        private bool xmlCheck(System.Type t, XmlDataReader reader)
        {
            // Only exactly Image matches; derived image types and interfaces are not accepted.
            return (t == typeof(Image));
        }

        private object xmlRead(XmlDataReader r, System.Xml.XmlNode n, System.Type t)
        {
            // The node must hold a string filename, and the image is loaded with the key of its
            // ColorKey attribute, or else with the default magenta key.
            XmlAttribute key = n.Attributes["ColorKey"];
            if (key != null)
                return CreateImage((string)r.ReadObject(n, typeof(string)),
                    Color.FromArgb(int.Parse(key.Value, System.Globalization.NumberStyles.HexNumber)));
            return CreateImage((string)r.ReadObject(n, typeof(string)));
        }

        private bool xmlCheck(Type t, XmlDataWriter writer)
        {
            return (t == typeof(Image));
        }

        private void xmlWrite(XmlDataWriter w, System.Xml.XmlNode n, object o)
        {
            Image i = (Image)o;

            // Only an empty filename is rejected here; a null filename passes this check.
            if (i.Filename == "")
                throw new HalflingException(this, "Cannot write the image because it has no filename.");

            // Only the path and a color key other than magenta (the ColorKey attribute, ARGB in
            // hex) are stored; pixels written with WritePixel are not saved.
            w.WriteObject(n, i.Filename);
            if (i.ColorKey != Color.Magenta)
                ((XmlElement)n).SetAttribute("ColorKey", i.ColorKey.ToArgb().ToString("X8"));
        }

        #endregion
    }
}
