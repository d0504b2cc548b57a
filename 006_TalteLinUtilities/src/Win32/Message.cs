/*
 * Sequential layout of a Win32 window message record for interop; field order must match the
 * native struct.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalteLin.Utilities.Win32
{
	[StructLayout(LayoutKind.Sequential)]
	public struct Message
	{
		public IntPtr		hWnd;
		public WindowMessage msg;
		public IntPtr		wParam;
		public IntPtr		lParam;
		public UInt32		time;
		public Point		p;
	}
}
