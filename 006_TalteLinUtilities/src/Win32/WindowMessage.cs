namespace TalteLin.Utilities.Win32
{
	/// <summary>
	/// The message number of a native MSG; values are the native ones.
	/// </summary>
	public enum WindowMessage : uint
	{
	}
}
