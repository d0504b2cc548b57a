/*
 * Mouse button values; each one is a distinct single bit.
 */
namespace TalteLin.Utilities.Win32
{
	public enum MouseButtons
	{
		Left	= 0x0001,
		Right	= 0x0002,
		Middle	= 0x0010,
		Side1	= 0x0020,
		Side2	= 0x0040,
	}
}
