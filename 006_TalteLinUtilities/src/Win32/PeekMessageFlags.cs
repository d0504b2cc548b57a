/*
 * Options for peeking at messages: keep or remove the message, or don't yield.
 */
namespace TalteLin.Utilities.Win32
{
	public enum PeekMessageFlags : uint
	{
		NoRemove	= 0,
		Remove		= 1,
		NoYield		= 2,
	}
}
