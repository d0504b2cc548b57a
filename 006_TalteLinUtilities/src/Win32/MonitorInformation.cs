/*
 * Sequential struct in the Win32 monitor information layout; Size is set to the struct's byte size
 * before the native call.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalteLin.Utilities.Win32
{
    [StructLayout(LayoutKind.Sequential)]
	public struct MonitorInformation
	{
		public uint		Size;
		public Rectangle MonitorRectangle;
		public Rectangle WorkRectangle;
		public uint		Flags;
	}
}
