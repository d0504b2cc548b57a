namespace TalteLin.Halfling.Graphics
{
    /// <summary>
    /// The delegate of the display events.
    /// </summary>
    public delegate void DisplayDelegate(Display dis);
}
