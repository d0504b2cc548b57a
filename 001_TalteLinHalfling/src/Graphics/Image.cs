namespace TalteLin.Halfling.Graphics
{
    using System.Drawing;

    using TalteLin.Halfling.Geometry;

    /// <summary>
    /// The images created from an IRenderer object implement this interface.
    /// </summary>
    public abstract class Image : IPixelMap, IPicture
    {
        /// <summary>
        /// The filepath of the image.
        /// </summary>
        protected readonly string filename;

        /// <summary>
        /// The color key to use to set the untextured pixels (that is, pixels colored the colorKey)
        /// to zero alpha.  The color key has to be exact, comparing everything except alpha.
        /// </summary>
        protected readonly Color colorKey;

        /// <summary>
        /// Reads the RGB value of the pixel at the specified coordinates
        /// </summary>
        public abstract System.Drawing.Color ReadPixel(int x, int y);

        /// <summary>
        /// Writes the RGB value of the pixel at the specified coordinates to the specified RGB value.
        /// </summary>
        public abstract void WritePixel(int x, int y, System.Drawing.Color col);

        /// <summary>
        /// Gets the size of the image.
        /// </summary>
        public abstract System.Drawing.Size Size { get; }

        /// <summary>
        /// The size of the original created image before resized in power of twos.
        /// If the renderer did not resize the image, the size will be the same.
        /// </summary>
        public abstract System.Drawing.Size OriginalSize { get; }

        /// <summary>
        /// True if the image has alpha values other than zero and 255.
        /// </summary>
        public abstract bool HasAlpha { get; }

        /// <summary>
        /// Initializes a new instance of the Image class.
        /// </summary>
        /// <param name="filename">Sets the filename of the image.</param>
        /// <param name="colorKey">The color key to use.</param>
        public Image(string filename, System.Drawing.Color colorKey)
        {
            // The filename is kept for XML writing; images created from a size or bitmap may have
            // none, and then cannot be written.
            this.filename = filename;
            // Stored so the key used at load time can be read back through ColorKey.
            this.colorKey = colorKey;
        }

        #region IPixelMap Members

        /// <summary>
        /// Gets or sets the specified pixel of the bitmap.
        /// </summary>
        /// <remarks>Can be optimized with unsafe methods, but locking every
        /// pixel is extremely time-inefficient.</remarks>
        public System.Drawing.Color this[int x, int y]
        {
            // Each access goes through ReadPixel or WritePixel, so loops over many pixels pay that
            // cost every time.
            get { return ReadPixel(x, y); }
            set { WritePixel(x, y, value); }
        }

        #endregion

        #region IPicture Members

        Image IPicture.Image
        {
            get { return this; }
        }

        System.Drawing.Color IPicture.Color
        {
            // As a picture, an image is drawn untinted: white leaves texture colors unchanged when
            // modulated.
            get { return Color.White; }
        }

        SizeF IPicture.Size
        {
            // The integer Size converts implicitly to SizeF.
            get { return Size; }
        }

        TalteLin.Halfling.Geometry.RectF IPicture.Source
        {
            get { return SourceRect; }
        }

        /// <summary>
        /// Gets a rectangle that is the exact size of the texture,
        /// that starts at coordinate (0, 0).
        /// </summary>
        public RectF SourceRect
        {
            // A new rectangle is made on each get from the current Size, which may be larger than
            // OriginalSize.
            get { return new RectF(0f, 0f, Size.Width, Size.Height); }
        }

        #endregion

        /// <summary>
        /// The filename of the image.
        /// </summary>
        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// The color key of the image, to make everything that color 100% transparent.
        /// </summary>
        public Color ColorKey
        {
            get { return colorKey; }
        }
    }
}
