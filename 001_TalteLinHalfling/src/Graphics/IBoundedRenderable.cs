namespace TalteLin.Halfling.Graphics
{
    /// <summary>
    /// A renderable object that knows the rectangle it covers.
    /// </summary>
    public interface IBoundedRenderable : IRenderable
    {
    }
}
