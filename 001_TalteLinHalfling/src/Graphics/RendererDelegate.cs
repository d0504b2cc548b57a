namespace TalteLin.Halfling.Graphics
{
    /// <summary>
    /// The delegate of the renderer events.
    /// </summary>
    public delegate void RendererDelegate(IRenderer ren);
}
