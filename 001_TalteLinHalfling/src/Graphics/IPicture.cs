namespace TalteLin.Halfling.Graphics
{
    using System.Drawing;

    using TalteLin.Halfling.Geometry;

    /// <summary>
    /// Something that can be drawn as a picture: an image, a tint and a source rectangle.
    /// </summary>
    public interface IPicture
    {
        /// <summary>The picture's image.</summary>
        Image Image { get; }

        /// <summary>The tint color of the picture.</summary>
        Color Color { get; }

        /// <summary>The size of a rectangle using the picture.</summary>
        SizeF Size { get; }

        /// <summary>The source rectangle on the image.</summary>
        RectF Source { get; }
    }
}
