namespace TalteLin.Utilities
{
    /// <summary>
    /// Marks a class whose fields may be copied by Copier.CopyObject.
    /// </summary>
    public interface ICopyable
    {
    }
}
