namespace TalteLin.Halfling.Graphics
{
    using System.Drawing;

    /// <summary>
    /// A map of pixels that can be read and written.
    /// </summary>
    public interface IPixelMap
    {
        /// <summary>
        /// Gets the size of the map.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Sets the specified pixel.
        /// </summary>
        Color this[int x, int y] { set; }
    }
}
