namespace TalteLin.Halfling.Graphics
{
    using TalteLin.Halfling.Geometry;

    /// <summary>
    /// A renderable object that knows the rectangle it covers.
    /// </summary>
    public interface IBoundedRenderable : IRenderable
    {
        /// <summary>
        /// The rectangle the object covers when drawn.
        /// </summary>
        RectF BoundingRect { get; }

        /// <summary>
        /// Makes the object recalculate itself for the specified display.
        /// </summary>
        void Recalculate(Display dis);
    }
}
