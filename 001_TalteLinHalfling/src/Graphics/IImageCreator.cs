namespace TalteLin.Halfling.Graphics
{
    using System.Drawing;

    /// <summary>
    /// Creates images.
    /// </summary>
    public interface IImageCreator
    {
        /// <summary>
        /// Creates and returns an image with a specified size.
        /// </summary>
        /// <param name="size">The size of the image to create.</param>
        Image CreateImage(Size size);
    }
}
