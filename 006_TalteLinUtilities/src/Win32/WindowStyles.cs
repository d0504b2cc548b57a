/*
 * Win32 window style bits as a Flags enum, combined with | to build a style value.
 */
using System;

namespace TalteLin.Utilities.Win32
{
	[Flags]
	public enum WindowStyles : uint
	{
		Overlapped		= 0x00000000,
		Popup			= 0x80000000,
		Child			= 0x40000000,
		Minimize		= 0x20000000,
		Visible			= 0x10000000,
		Disabled		= 0x08000000,
		ClipSiblings	= 0x04000000,
		ClipChildren	= 0x02000000,
		Maximize		= 0x01000000,
		/// <summary>
		/// Caption equals Border | DialogFrame, so a HasFlag test for Caption needs both bits set.
		/// </summary>
		Caption			= 0x00C00000,
		Border			= 0x00800000,
		DialogFrame		= 0x00400000,
		VerticalScroll	= 0x00200000,
		HorizontalScroll= 0x00100000,
		SystemMenu		= 0x00080000,
		ThickFrame		= 0x00040000,
		Group			= 0x00020000,
		TabStop			= 0x00010000,
		/// <summary>
		/// MinimizeBox and MaximizeBox share their bits with Group and TabStop, so the meaning
		/// depends on the window, and ToString may print either name.
		/// </summary>
		MinimizeBox		= 0x00020000,
		MaximizeBox		= 0x00010000,
	}
}
