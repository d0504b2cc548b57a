namespace TalteLin.Halfling.Graphics
{
    /// <summary>
    /// An object that can draw itself.
    /// </summary>
    public interface IRenderable
    {
        /// <summary>
        /// Draws the object.
        /// </summary>
        void Draw();
    }
}
